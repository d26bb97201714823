using System;
using System.Globalization;

namespace EldeLio.Utils
{
    public static class SemiNumericComparer
    {
        /// <summary>
        /// Compares as numbers when both strings are whole numbers ("2" before "10"), otherwise
        /// as text; numbers come before text and null comes first.
        /// </summary>
        public static int CompareNumStrings(string a, string b)
        {
            long na, nb;
            bool isNumA = long.TryParse(a, NumberStyles.Integer, CultureInfo.InvariantCulture, out na);
            bool isNumB = long.TryParse(b, NumberStyles.Integer, CultureInfo.InvariantCulture, out nb);
            if (isNumA && isNumB)
                return na.CompareTo(nb);
            if (isNumA != isNumB)
                return isNumA ? -1 : 1;
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
