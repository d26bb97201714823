/*
 * Reply to a cache update, with the outcome, a display message and the resulting cache.
 */
namespace EldeLio.Models.AdminObjects
{
    public class HBUserCacheUpdateResponse
    {
        public UpdateObjectResult Result { get; set; }
        public string DisplayMessage { get; set; }
        public HBUserCache UserCache { get; set; }
    }
}
