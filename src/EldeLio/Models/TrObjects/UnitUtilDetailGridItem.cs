/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace EldeLio.Models.TrObjects
{
    internal class UnitUtilDetailGridItem
    {
    }
}
