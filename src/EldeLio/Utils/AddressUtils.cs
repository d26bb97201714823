/*
 * Writes a nullable address as twelve upper-case hex digits, optionally as colon-separated byte
 * pairs, and parses either form back to a long.
 */
using System.Globalization;
using System.Text;

namespace EldeLio.Utils
{
    /// <summary>
    /// 48-bit device addresses as hex text: Plain "0A1B2C3D4E5F", Smart "0A:1B:2C:3D:4E:5F".
    /// </summary>
    public static class AddressUtils
    {
        public enum HexAddressSyntax
        {
            Plain,
            Smart
        }

        public static string LongToHex(long? address, HexAddressSyntax syntax)
        {
            // X12 pads to at least twelve digits, so 0xA1B2 gives "00000000A1B2" and null gives
            // all zeros; wider values print more digits.
            string hex = (address ?? 0).ToString("X12", CultureInfo.InvariantCulture);
            if (syntax == HexAddressSyntax.Plain)
                return hex;
            var sb = new StringBuilder();
            for (int i = 0; i < hex.Length; i += 2)
            {
                if (i > 0)
                    sb.Append(':');
                sb.Append(hex, i, 2);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads either syntax back; null, empty or bad text gives 0.
        /// </summary>
        public static long HexToLong(string hex)
        {
            long val;
            if (string.IsNullOrWhiteSpace(hex))
                return 0;
            // Colons and dashes are removed before parsing; HexNumber takes no "0x" prefix, so
            // such text returns 0.
            string digits = hex.Replace(":", "").Replace("-", "").Trim();
            return long.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out val) ? val : 0;
        }
    }
}
