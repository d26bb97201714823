namespace EldeLio.Models.RptObjects
{
    public class Alert
    {
        /// <summary>
        /// Values run 0..N-1 without gaps: NotificationDestination indexes by them.
        /// </summary>
        public enum EAlertTypes
        {
            HighTemp,
            LowTemp,
            NotReporting,
            LowBattery
        }
    }
}
