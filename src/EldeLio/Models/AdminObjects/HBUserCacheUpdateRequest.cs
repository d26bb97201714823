/*
 * Request pairing a user key with the cache values to store. UserCache starts as a default cache
 * rather than null.
 */
namespace EldeLio.Models.AdminObjects
{
    public class HBUserCacheUpdateRequest
    {
        public long UserPkey { get; set; }
        public HBUserCache UserCache { get; set; }

        public HBUserCacheUpdateRequest()
        {
            UserCache = new HBUserCache();
        }
    }
}
