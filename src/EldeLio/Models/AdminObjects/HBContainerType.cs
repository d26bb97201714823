/*
 * Three container levels, valued 0 to 2 in the order declared.
 */
namespace EldeLio.Models.AdminObjects
{
    public enum HBContainerType
    {
        Account,
        Entity,
        Unit
    }
}
