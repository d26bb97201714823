namespace EldeLio.Code.Models.RptObjects
{
    internal class OrgStatusSPointGridItemReadRequest
    {
    }
}
