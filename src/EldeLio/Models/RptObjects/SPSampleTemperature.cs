/*
 * Lists sample sources, ProbeBLE or Manual, which TempProbeResultEventArgs reports.
 */
namespace EldeLio.Models.RptObjects
{
    public class SPSampleTemperature
    {
        public enum ESampleSourceType
        {
            ProbeBLE,
            Manual
        }
    }
}
