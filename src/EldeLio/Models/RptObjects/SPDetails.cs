using EldeLio.Models.AdminObjects;

namespace EldeLio.Models.RptObjects
{
    public class SPDetails
    {
        public long SPointPkey { get; set; }
        public SPoint SP { get; set; }
        public SPointState SPState { get; set; }

        /// <summary>
        /// The state the last reading put the point in; OK while nothing is known.
        /// </summary>
        public SPointState.ETempState GetCurrentTempState()
        {
            return SPState?.TempState ?? SPointState.ETempState.OK;
        }
    }
}
