/*
 * Reply to a user update, with the outcome, a display message and the user.
 */
namespace EldeLio.Models.AdminObjects
{
    public class HBUserUpdateResponse
    {
        public UpdateObjectResult Result { get; set; }
        public string DisplayMessage { get; set; }
        public HBUser User { get; set; }
    }
}
