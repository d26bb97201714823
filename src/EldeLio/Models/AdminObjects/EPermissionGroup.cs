/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace EldeLio.Models.AdminObjects
{
    internal class EPermissionGroup
    {
    }
}
