/*
 * Holds whether a gateway counts as reporting or not reporting for processing.
 */
namespace EldeLio.Models.RptObjects
{
    public class GatewayState
    {
        public enum EStateForProcessing
        {
            Reporting,
            NotReporting
        }

        public EStateForProcessing ReportingStateForProcessing { get; set; }
    }
}
