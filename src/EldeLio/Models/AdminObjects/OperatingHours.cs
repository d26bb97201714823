/*
 * Stores per-day opening times as HHMM integers and checks whether a UTC moment falls inside them
 * in a given time zone. IsTimeInOpHours expects an array indexed by DayOfWeek, with Sunday at 0.
 * It handles ranges that run past midnight by checking today's entry and then yesterday's. The
 * conversion helpers map between HHMM integers and TimeSpan, and GenerateDefaultHours builds seven
 * zeroed entries.
 */
using System;

namespace EldeLio.Models.AdminObjects
{
    public class OperatingHours
    {
        public long PKey{ get; set; }
        public long adminContainerPkey { get; set; }
        public int Day{ get; set; }
        public int StartTime{ get; set; }
        public int EndTime { get; set; }
        public OperatingHours()
        {
            adminContainerPkey = 0;
            PKey = 0;
            Day = 0;
            StartTime = 0;
            EndTime = 0;
        }

        /// <summary>
        /// Today's entry matches when the time is strictly after StartTime and at or before
        /// EndTime, with 2400 added to EndTime when the range wraps. For example, Monday from 2200
        /// to 0200 at Monday 23:00 gives 2300 &lt;= 2600, so it is open. Yesterday's wrapped range
        /// is checked only when today's branch is not entered. At Tuesday 01:30, with Tuesday
        /// opening at 0800, sTime 130 skips today, and Monday's EndTime of 200 &gt; 130 gives open.
        /// Any exception, such as an unknown time zone ID or a too-short array, yields false.
        /// </summary>
        public static bool IsTimeInOpHours(DateTime timeUtc, OperatingHours[] operatingHours, string tZoneID)
        {
            // return true if day is in the operating hours, false if otherwise

            try
            {
                bool ret = false;

                // find corresponding Tz
                var timeZone = TimeZoneInfo.FindSystemTimeZoneById(tZoneID);
                var localTime = TimeZoneInfo.ConvertTimeFromUtc(timeUtc, timeZone);

                int sday = (int)localTime.DayOfWeek;
                // DayOfWeek gives Sunday as 0, so yesterday wraps around to Saturday at index 6.
                int tday; // yesterday zero adjusted id
                if (sday == 0)
                {
                    tday = 6;
                }
                else
                {
                    tday = sday - 1;
                }
                // Encodes local time as HHMM, so 14:05 becomes 1405, which matches the format of
                // the stored StartTime and EndTime.
                int sTime = (localTime.Hour * 100) + localTime.Minute;

                if ((operatingHours[sday] != null) && (operatingHours[sday].StartTime < sTime))
                {
                    int eTime = operatingHours[sday].EndTime;
                    if (operatingHours[sday].StartTime > operatingHours[sday].EndTime)
                    {
                        eTime = operatingHours[sday].EndTime + 2400;
                    }
                    if (sTime <= eTime)
                    {
                        ret = true;
                    }
                }
                else if ((operatingHours[tday] != null) && (operatingHours[tday].EndTime < operatingHours[tday].StartTime) && (operatingHours[tday].EndTime > sTime))
                {
                    ret = true;
                }
                return ret;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Splits HHMM into hour and minute text and parses it, so 930 becomes "9:30", which gives
        /// 9 hours 30 minutes.
        /// </summary>
        public static TimeSpan ConvertToTimeSpan(int val)
        {
            string s1 = (val / 100) + ":" + (val % 100);
            TimeSpan ts = TimeSpan.Parse(s1);
            return ts;
        }
        /// <summary>
        /// Only the Hours and Minutes components are used, so days and seconds are dropped, and 1
        /// day 9:30 gives 930.
        /// </summary>
        public static int ConvertFromTimeSpan(TimeSpan ts)
        {
            int val = (ts.Hours * 100) + (ts.Minutes);
            return val;
        }
        /// <summary>
        /// Day runs from 1 to 7 while the array index runs from 0 to 6. With StartTime and EndTime
        /// both 0, IsTimeInOpHours finds no match at any time of day.
        /// </summary>
        public static OperatingHours[] GenerateDefaultHours()
        {
            OperatingHours[] opHours = new OperatingHours[7];
            for (int i = 0; i < 7; i++)
            {
                OperatingHours oh = new OperatingHours
                {
                    PKey = 0,
                    Day = i + 1,
                    StartTime = 0,
                    EndTime = 0,
                };
                opHours[i] = oh;
            }
            return opHours;
        }
    }
}
