/*
 * Holds a profile's hourly audit. Each hour has an optional average temperature and a result
 * description text.
 */
using System.Collections.Generic;

namespace EldeLio.Models.RptObjects
{
    public class UnitAvgTempHourlyAuditPoint
    {
        public string ProfileDescription { get; set; }
        public List<HourAverage> AuditHours { get; set; }

        public class HourAverage
        {
            public decimal? AvgTemp { get; set; }
            public string ResultDescription { get; set; }
        }
    }
}
