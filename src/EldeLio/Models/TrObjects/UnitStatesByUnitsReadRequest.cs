/*
 * Declares an empty internal class that has no fields or methods.
 */
namespace EldeLio.Models.TrObjects
{
    internal class UnitStatesByUnitsReadRequest
    {
    }
}
