/*
 * Declares an empty internal class with no members, so it carries no data.
 */
namespace EldeLio.Models.SrcObjects
{
    internal class GatewayTimeGapGridItem
    {
    }
}
