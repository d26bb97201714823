/*
 * Request carrying the user to create, and User stays null until it is set.
 */
namespace EldeLio.Models.AdminObjects
{
    public class HBUserCreateRequest
    {
        public HBUser User { get; set; }
    }
}
