using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace EldeLio.Utils
{
    public static class StrUtils
    {
        /// <summary>
        /// Parses an integer; text that is not a number gives the fallback.
        /// </summary>
        public static int CvtStrToInt(string s, int dft)
        {
            int val;
            return int.TryParse(s?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out val) ? val : dft;
        }

        public static long CvtStrToLong(string s, long dft = 0)
        {
            long val;
            return long.TryParse(s?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out val) ? val : dft;
        }

        public static float CvtStrToFloat(string s, float dft)
        {
            float val;
            return float.TryParse(s?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out val) ? val : dft;
        }

        /// <summary>
        /// The first n characters, or the whole string when it is shorter; null stays null.
        /// </summary>
        public static string Left(string s, int n)
        {
            if (s == null || s.Length <= n)
                return s;
            return s.Substring(0, Math.Max(n, 0));
        }

        /// <summary>
        /// The rest of the string from startIndex on; empty when it starts past the end.
        /// </summary>
        public static string From(string s, int startIndex)
        {
            if (s == null || startIndex >= s.Length)
                return string.Empty;
            return s.Substring(Math.Max(startIndex, 0));
        }

        /// <summary>
        /// ASCII bytes to text; trailing NUL padding is dropped.
        /// </summary>
        public static string BytesToString(byte[] b)
        {
            return Encoding.ASCII.GetString(b).TrimEnd('\0');
        }

        /// <summary>
        /// Hour of the day (0-23) as the row label "HH:00".
        /// </summary>
        public static string ConvertHourToStringFormat(byte hour)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:00", hour);
        }

        /// <summary>
        /// Collapses a comma list into its distinct non-empty tokens in first-seen order, e.g.
        /// "OK,Low,,OK" gives "OK,Low".
        /// </summary>
        public static string UniqueTokensSummary(string commaList, bool ignoreCase)
        {
            if (string.IsNullOrEmpty(commaList))
                return string.Empty;
            var seen = new HashSet<string>(ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
            var tokens = new List<string>();
            foreach (var token in commaList.Split(','))
            {
                var t = token.Trim();
                if (t.Length > 0 && seen.Add(t))
                    tokens.Add(t);
            }
            return string.Join(",", tokens);
        }
    }
}
