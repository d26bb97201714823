/*
 * Request for users with their status in one account container, and AllBNUsers starts false.
 */
namespace EldeLio.Models.AdminObjects
{
    public class HBUserWithStatusRequestData
    {
        public bool AllBNUsers { get; set; }
        public long AccountContainer { get; set; }

        public HBUserWithStatusRequestData()
        {
            AllBNUsers = false;
        }
    }
}
