/*
 * Holds a single user group key as a settable long property.
 */
namespace EldeLio.Models.FsmObjects
{
    public class FsmAdminUserUserGroup
    {
        public long UserGroupPKey { get; set; }
    }
}
