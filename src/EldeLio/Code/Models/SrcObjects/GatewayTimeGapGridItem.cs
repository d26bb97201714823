namespace EldeLio.Code.Models.SrcObjects
{
    internal class GatewayTimeGapGridItem
    {
    }
}
