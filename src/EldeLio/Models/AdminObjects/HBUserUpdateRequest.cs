/*
 * Request to update a user, where RequestType selects the kind of update and defaults to
 * detailsandroles, value 0.
 */
namespace EldeLio.Models.AdminObjects
{
    public class HBUserUpdateRequest
    {
        public HBUser User { get; set; }
        public UserUpdateRequestType RequestType { get; set; }
        public enum UserUpdateRequestType
        {
            detailsandroles = 0,
            username = 1,
            Account = 2
        }
    }
}
