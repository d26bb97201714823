/*
 * Declares an empty internal class, so a request built from it sends no fields.
 */
namespace EldeLio.Models.RptObjects
{
    internal class OrgStatusSPointGridItemReadRequest
    {
    }
}
