/*
 * Holds one point's hourly audit as a list of hours. Each hour carries a nullable temperature, a
 * defrost state and an alert key, all settable.
 */
using System.Collections.Generic;

namespace EldeLio.Models.RptObjects
{
    public class SPTempHourlyAuditPoint
    {
        public long SPointPkey { get; set; }
        public List<HourTemp> AuditHours { get; set; }

        public class HourTemp
        {
            public decimal? Temp { get; set; }
            public SPointState.EDefrostState Defrost { get; set; }
            public long AlertPkey { get; set; }
        }
    }
}
