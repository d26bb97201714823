/*
 * Pairs a permission id with a user group key, both settable.
 */
namespace EldeLio.Models.FsmObjects
{
    public class FsmUserGroupPermission
    {
        public int PermissionID { get; set; }
        public long UserGroupPKey { get; set; }
    }
}
