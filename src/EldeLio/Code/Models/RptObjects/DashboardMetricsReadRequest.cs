namespace EldeLio.Code.Models.RptObjects
{
    internal class DashboardMetricsReadRequest
    {
    }
}
