using System;

namespace EldeLio.Utils
{
    /// <summary>
    /// This class takes a utc date, and returns the integer
    /// value of the epoch date, as well as taking an epoch date
    /// and converting it to a UTC.
    /// 
    /// It also figures out the current epoch.
    /// </summary>
    public static class Epoch
    {
        /// <summary>
        /// Unsigned input, so no date before 1970 can come out.
        /// </summary>
        public static DateTime EpochToUTC(UInt32 epochSeconds)
        {
            DateTime BaseDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            DateTime recTime = BaseDate.AddSeconds(epochSeconds);

            return recTime;
        }

        /// <summary>
        /// Kind is not checked, so a local time is treated as UTC. Fractional seconds are
        /// truncated.
        /// </summary>
        public static UInt32 UTCToEpoch(DateTime utc)
        {
            DateTime BaseDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            TimeSpan ts = utc - BaseDate;
            UInt32 epochSeconds = (UInt32)ts.TotalSeconds;

            return epochSeconds;
        }

        /// <summary>
        /// Shares DateTimeTools.GetCurrentEpoch's truncation and its 2106 limit.
        /// </summary>
        public static UInt32 GetCurrentEpoch()
        {
            DateTime BaseDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            TimeSpan ts = DateTime.UtcNow - BaseDate;
            UInt32 epochSeconds = (UInt32)ts.TotalSeconds;

            return epochSeconds;
        }
    }
}
