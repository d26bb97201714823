/*
 * Static helpers for data ages, epoch seconds, account-local offsets and display strings. Ages are
 * measured against DateTime.UtcNow, so stored times are treated as UTC. Age labels such as "2d 5h"
 * or "3h 07m" appear only once an age reaches a given minimum. Account conversions shift by a
 * fixed offset, and the TimeSpan overloads wrap the result into a single day. Regional formatting
 * uses day-first, 24-hour patterns when isCelsius is true and month-first, 12-hour patterns when
 * it is false.
 */
using System;

using EldeLio.Models.AdminObjects;

namespace EldeLio.Utils
{
    public static class DateTimeTools
    {
        /// <summary>
        /// Date and 24-hour time with seconds, with no fraction and no zone.
        /// </summary>
        public static string ISOTimestampFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Elapsed time from dt to now, negative for a future dt. A null dt yields the default
        /// instead, so the default of 0 minutes gives TimeSpan.Zero.
        /// </summary>
        public static TimeSpan GetDataAge(DateTime? dt, int defaultValueMins = 0)
        {
            return dt != null ? DateTime.UtcNow - dt.Value : TimeSpan.FromMinutes(defaultValueMins);
        }

        public static TimeSpan GetDataAge(DateTime? dt, TimeSpan defaultValue)
        {
            return dt != null ? DateTime.UtcNow - dt.Value : defaultValue;
        }

        /// <summary>
        /// Returns dt2 minus dt1, so the result is negative when dt2 is earlier; either value being
        /// null gives zero.
        /// </summary>
        public static TimeSpan GetTimeDifference(DateTime? dt1, DateTime? dt2)
        {
            if (dt1 == null || dt2 == null)
            {
                return TimeSpan.Zero;
            }
            return (dt2.Value - dt1.Value);
        }

        /// <summary>
        /// A null dt gives "???"; otherwise the age up to now is formatted by the TimeSpan
        /// overload.
        /// </summary>
        public static string GetDataAgeLabel(DateTime? dt, int minAgeMin)
        {
            string label = "???";

            if (dt.HasValue)
            {
                TimeSpan ts = DateTime.UtcNow - dt.Value;
                label = GetDataAgeLabel(ts, minAgeMin);
            }
            return label;
        }
        public static string GetDataAgeLabel(DateTime? dt, int minAgeMin, int maxNegativeMinDiff)
        {
            string label = "???";

            if (dt.HasValue)
            {
                TimeSpan ts = DateTime.UtcNow - dt.Value;
                label = GetDataAgeLabel(ts, minAgeMin, maxNegativeMinDiff);
            }
            return label;
        }

        /// <summary>
        /// Splits whole minutes into hours and minutes with no day part, so 1 day 2 h 5 m (1565
        /// minutes) becomes "26:05". Ages under minAgeMin give an empty string.
        /// </summary>
        public static string GetHoursDataAgeLabel(TimeSpan ts, int minAgeMin)
        {
            String label = "???";

            if (ts.TotalMinutes >= minAgeMin)
            {
                int hours = ((int)ts.TotalMinutes) / 60;
                int minutes = ((int)ts.TotalMinutes) % 60;
                label = String.Format("{0:00}:{1:00}", hours, minutes);
            }
            else
            {
                label = "";
            }
            return label;
        }

        /// <summary>
        /// Above one day the label is days:hours:00, otherwise 00:hours:minutes. For example, 30 h
        /// 15 m gives "01:06:00" and 5 h 7 m gives "00:05:07". Exactly one day is not above 1, so
        /// it gives "00:24:00".
        /// </summary>
        public static string GetExportDataAgeLabel(TimeSpan ts, int minAgeMin)
        {
            String label = "???";

            if (ts.TotalMinutes >= minAgeMin)
            {
                if (ts.TotalDays > 1)
                {
                    label = string.Format("{0:00}:{1:00}:00", (int)ts.TotalDays, ts.Hours);
                }
                else
                {
                    label = string.Format("00:{0:00}:{1:00}", (int)ts.TotalHours, ts.Minutes);
                }
            }
            else
            {
                label = "";
            }
            return label;
        }

        /// <summary>
        /// Same as the two-argument form, except that an age below minAgeMin whose size is within
        /// maxNegativeMinDiff minutes shows "0h 00m" instead of an empty string. For example, with
        /// minAgeMin 0 and maxNegativeMinDiff 5, an age of -3 minutes gives "0h 00m" and -10
        /// minutes gives "".
        /// </summary>
        public static String GetDataAgeLabel(TimeSpan ts, int minAgeMin, int maxNegativeMinDiff)
        {
            String label = "???";

            if (ts.TotalMinutes >= minAgeMin)
            {
                if (ts.TotalDays > 1)
                {
                    label = string.Format("{0}d {1}h", (int)ts.TotalDays, ts.Hours);
                }
                else
                {
                    label = string.Format("{0}h {1:00}m", (int)ts.TotalHours, ts.Minutes);
                }
            }
            else if (Math.Abs(ts.TotalMinutes) <= maxNegativeMinDiff)
            {
                label = string.Format("{0}h {1:00}m", 0, 0);
            }
            else
            {
                label = "";
            }
            return label;
        }

        /// <summary>
        /// Past one day the label shows days and hours and drops the minutes, so 2 days 5 h 40 m
        /// gives "2d 5h"; otherwise it shows total hours and padded minutes, so 3 h 7 m gives "3h
        /// 07m". Ages below minAgeMin give an empty string.
        /// </summary>
        public static String GetDataAgeLabel(TimeSpan ts, int minAgeMin)
        {
            String label = "???";

            if (ts.TotalMinutes >= minAgeMin)
            {
                if (ts.TotalDays > 1)
                {
                    label = string.Format("{0}d {1}h", (int)ts.TotalDays, ts.Hours);
                }
                else
                {
                    label = string.Format("{0}h {1:00}m", (int)ts.TotalHours, ts.Minutes);
                }
            }
            else
            {
                label = "";
            }
            return label;
        }

        /// <summary>
        /// True only for a non-null dt whose age is at most maxMinutes; a future dt has a negative
        /// age and so counts as current.
        /// </summary>
        public static bool IsDataAgeCurrent(DateTime? dt, int maxMinutes)
        {
            bool isCurrent = false;

            if (dt != null)
            {
                TimeSpan ts = DateTime.UtcNow - dt.Value;
                if (ts.TotalMinutes <= maxMinutes)
                {
                    isCurrent = true;
                }
            }
            return isCurrent;
        }

        public static DateTime EpochToUTC(int epochSeconds)
        {
            DateTime BaseDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            DateTime recTime = BaseDate.AddSeconds(epochSeconds);

            return recTime;
        }

        /// <summary>
        /// Fractional seconds are truncated by the cast.
        /// </summary>
        public static UInt32 GetCurrentEpoch()
        {
            DateTime BaseDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            TimeSpan ts = DateTime.UtcNow - BaseDate;
            UInt32 epochSeconds = (UInt32)ts.TotalSeconds;

            return epochSeconds;
        }

        /// <summary>
        /// DateTime subtraction ignores Kind, so a local time is counted as if it were UTC.
        /// </summary>
        public static UInt32 DateToEpoch(DateTime date)
        {
            DateTime BaseDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            TimeSpan ts = date - BaseDate;
            UInt32 epochSeconds = (UInt32)ts.TotalSeconds;
            return epochSeconds;
        }

        /// <summary>
        /// A null or default(DateTime) input returns DateTime.MinValue as a single missing-time
        /// value; otherwise the offset is added, so 14:00 UTC with an offset of -05:00 gives 09:00.
        /// </summary>
        public static DateTime UTCToAccount(DateTime? utcTime, TimeSpan utcOffset)
        {
            if (!utcTime.HasValue)
                return DateTime.MinValue;

            if (utcTime == default(DateTime))
                return DateTime.MinValue;

            return utcTime.Value + utcOffset;
        }

        /// <summary>
        /// A missing time formats DateTime.MinValue with the given pattern rather than producing an
        /// empty string.
        /// </summary>
        public static string UTCToAccountString(DateTime? utcTime, TimeSpan utcOffset, string format = "g")
        {
            return UTCToAccount(utcTime, utcOffset).ToString(format);
        }

        public static DateTime AccountTimetoUTC(DateTime? accTime, TimeSpan utcOffset)
        {
            if (!accTime.HasValue)
                return DateTime.MinValue;

            if (accTime == default(DateTime))
                return DateTime.MinValue;

            return accTime.Value - utcOffset;
        }

        /// <summary>
        /// Treats the span as a time of day and wraps the shifted result into 0 to under 24 hours:
        /// 22:00 plus 05:00 gives 27:00, which wraps to 03:00. TimeSpan.MinValue marks a missing
        /// time both on input and on output.
        /// </summary>
        public static TimeSpan UTCToAccount(TimeSpan? utcTime, TimeSpan utcOffset)
        {
            if (!utcTime.HasValue)
                return TimeSpan.MinValue;

            if (utcTime == TimeSpan.MinValue)
                return TimeSpan.MinValue;

            TimeSpan ts = utcTime.Value + utcOffset;

            while (ts.TotalHours >= 24)
            {
                ts = ts.Add(new TimeSpan(-24, 0, 0));
            }

            while (ts.TotalHours < 0)
            {
                ts = ts.Add(new TimeSpan(24, 0, 0));
            }

            return ts;
        }

        /// <summary>
        /// Same wrapping in the other direction: 01:00 minus 05:00 gives -04:00, which wraps to
        /// 20:00.
        /// </summary>
        public static TimeSpan AccountTimetoUTC(TimeSpan? accTime, TimeSpan utcOffset)
        {
            if (!accTime.HasValue)
                return TimeSpan.MinValue;

            if (accTime == TimeSpan.MinValue)
                return TimeSpan.MinValue;

            TimeSpan ts = accTime.Value - utcOffset;

            while (ts.TotalHours >= 24)
            {
                ts = ts.Add(new TimeSpan(-24, 0, 0));
            }

            while (ts.TotalHours < 0)
            {
                ts = ts.Add(new TimeSpan(24, 0, 0));
            }
            
            return ts;
        }

        /// <summary>
        /// Removes every tick below a whole second, not only the milliseconds; Kind is kept.
        /// </summary>
        public static DateTime ClearMilliseconds(DateTime dt)
        {
            return dt.AddTicks(-(dt.Ticks % TimeSpan.TicksPerSecond));
        }

        /// <summary>
        /// False for null and for the MinValue and MaxValue extremes, which are treated here as no
        /// date.
        /// </summary>
        public static bool HasDate(DateTime? dtn)
        {
            if (!dtn.HasValue)
                return false;
            DateTime dt = dtn.Value;
            if (dt.Equals(DateTime.MinValue))
                return false;
            if (dt.Equals(DateTime.MaxValue))
                return false;
            return true;
        }

        /// <summary>
        /// A null date counts as now, so it sorts after past dates and before future ones, and two
        /// nulls compare equal.
        /// </summary>
        public static int CompareNullableDates(DateTime? dt1, DateTime? dt2)
        {
            DateTime now = DateTime.UtcNow;
            DateTime d1 = dt1 ?? now;
            DateTime d2 = dt2 ?? now;
            return d1.CompareTo(d2);
        }

        /// <summary>
        /// Reads an HHMM integer, so 930 becomes 9:30 and 1745 becomes 17:45. Minute digits above
        /// 59 roll into the hours, so 190 gives 2:30.
        /// </summary>
        public static TimeSpan ConvertToTimeSpan(int val)
        {
            int hours = val / 100;
            int mins = val % 100;
            TimeSpan ts = new TimeSpan(hours, mins, 0);
            return ts;
        }

        /// <summary>
        /// Packs the Hours and Minutes components as HHMM; days and seconds are dropped, so 1.02:30
        /// gives 230.
        /// </summary>
        public static Int16 ConvertFromTimeSpan(TimeSpan ts)
        {
            int val = ts.Hours * 100 + ts.Minutes;
            return (Int16)val;
        }

        /// <summary>
        /// Shifts to the device zone and appends its abbreviation only when a zone was found;
        /// otherwise it keeps the UTC value and labels it "UTC". The DateTime is printed in the
        /// current culture's default pattern.
        /// </summary>
        public static string ConvertToTimeStringWithTimeZone(TimeZoneOffsetResponseData tzOffset, DateTime utcTime)
        {
            DateTime deviceTime;
            string timeZone;

            if (tzOffset.TzFound)
            {
                deviceTime = utcTime.Add(tzOffset.UTCOffset);
                timeZone = tzOffset.TzAbbrev;
            }
            else
            {
                deviceTime = utcTime;
                timeZone = "UTC";
            }
            var ts = string.Format("{0}({1})", deviceTime, timeZone);
            return ts;
        }

        /// <summary>
        /// The result is either the current epoch or one 514 days later, so it cannot be assumed to
        /// equal GetCurrentEpoch. Which bytes count as 2 and 3 depends on the layout written by
        /// BinUtils.UInt32ToPayloadBytes.
        /// </summary>
        public static UInt32 GetWiznet220SafeEpoch()
        {
            DateTime BaseDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            TimeSpan ts = DateTime.UtcNow - BaseDate;
            UInt32 epochSeconds = (UInt32)ts.TotalSeconds;

            //convert the epoch into 4 bytes
            // the problem occurs when byte[2] or byte[3] contains 0x1B
            byte[] epochBytes = new byte[4];
            BinUtils.UInt32ToPayloadBytes(epochSeconds, epochBytes, 0);

            if ((epochBytes[2] == 0x1B) || (epochBytes[3] == 0x1B))
            {
                //send an epoch shifted 514 days ahead instead
                ts = (DateTime.UtcNow.AddDays(514) - BaseDate);
                epochSeconds = (UInt32)ts.TotalSeconds;
            }
            return epochSeconds;
        }

        public static string DateTimeToInternationalFormatString(DateTime date, string timeFormat = "HH:mm")
        {
            return date.ToString(string.Format("yyyy-MM-dd {0}", timeFormat));
        }

        /// <summary>
        /// isCelsius only selects the layout: day-first with dashes for true, month-first with
        /// slashes for false.
        /// </summary>
        public static string DateToRegionalFormatString(DateTime date, bool isCelsius)
        {
            if (isCelsius)
                return date.ToString("dd-MM-yyyy");
            else
                return date.ToString("MM/dd/yyyy");
        }

        /// <summary>
        /// 24-hour clock for true; 12-hour clock with the culture's AM/PM designator for false.
        /// </summary>
        public static string TimeToRegionalFormatString(DateTime date, bool isCelsius)
        {
            if (isCelsius)
                return date.ToString("HH:mm");
            else
                return date.ToString("hh:mm tt");
        }
        public static string TimeWithSecondsToRegionalFormatString(DateTime date, bool isCelsius)
        {
            if (isCelsius)
                return date.ToString("HH:mm:ss");
            else
                return date.ToString("hh:mm:ss tt");
        }

        /// <summary>
        /// Builds a placeholder date only to reuse the DateTime formatter, so the day part of the
        /// span is ignored. A negative span makes the DateTime constructor throw, which yields
        /// "N/A".
        /// </summary>
        public static string TimeToRegionalFormatString(TimeSpan time, bool isCelsius)
        {
            try
            {
                DateTime date = new DateTime(2000, 1, 1, time.Hours, time.Minutes, time.Seconds);
                return TimeToRegionalFormatString(date, isCelsius);
            }
            catch(Exception ex)
            {
                return "N/A";
            }
        }

        public static string DateTimeToRegionalFormatString(DateTime date, bool isCelsius)
        {
            return DateToRegionalFormatString(date, isCelsius) + " " + TimeToRegionalFormatString(date, isCelsius);
        }

        public static string DateTimeWithSecondsToRegionalFormatString(DateTime date, bool isCelsius)
        {
            return DateToRegionalFormatString(date, isCelsius) + " " + TimeWithSecondsToRegionalFormatString(date, isCelsius);
        }

        /// <summary>
        /// Wraps into 0 to under 24 hours, so -02:30 becomes 21:30 and 49:00 becomes 01:00.
        /// </summary>
        public static TimeSpan NormalizeTime(TimeSpan ts)
        {
            while (ts.TotalHours < 0)
            {
                ts = ts.Add(new TimeSpan(24, 0, 0));
            }

            while (ts.TotalHours >= 24)
            {
                ts = ts.Add(new TimeSpan(-24, 0, 0));
            }
            return ts;
        }

        /// <summary>
        /// Counts elapsed hours in blocks of 30 days, so 45 days gives 1.5. A null or default date
        /// returns 0.1, not 0.
        /// </summary>
        public static decimal GetMonthsAge(DateTime? dtUtc)
        {
            decimal monthsAge = 0.1M;
            
            if (dtUtc == null || dtUtc.Value == default(DateTime))
                return monthsAge;

            var hours = (DateTime.UtcNow - dtUtc.Value).TotalHours;
            monthsAge = (decimal)hours / 24.0M / 30.0M;
         
            return monthsAge;
        }

        /// <summary>
        /// Math.Round on a decimal rounds midpoints to even, so 1.25 gives 1.2, and the invariant
        /// culture always prints a dot as the separator.
        /// </summary>
        public static string GetMonthsAgeUtcLabel(DateTime? dtUtc)
        {
            string label = "";
            decimal monthsAge = GetMonthsAge(dtUtc);
            label = Math.Round(monthsAge, 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
            return label;
        }
    }
}
