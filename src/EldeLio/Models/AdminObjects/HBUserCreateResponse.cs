/*
 * Reply to a user creation, with the outcome, the user object and a display message.
 */
namespace EldeLio.Models.AdminObjects
{
    public class HBUserCreateResponse
    {
        public CreateObjectResult Result { get; set; }
        public HBUser User { get; set; }
        public string DisplayMessage { get; set; }
    }
}
