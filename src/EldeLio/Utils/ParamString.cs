using System;

namespace EldeLio.Utils
{
    /// <summary>
    /// Parameters values utilities
    /// </summary>
    public static class ParamString
    {

        /// <summary>
        /// parses a data field and returns its string value
        /// </summary>
        /// <param name="line"></param>
        /// <param name="keyword"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static int GetParseValue(string line, string keyword, int defaultValue)
        {
            // Line format is "key=value;key=value". Example: line "Id=5;Name=abc" with keyword
            // "name" gives "abc". line and keyword must not be null.
            int value = defaultValue;
            // Appending "=" makes "Id" match "Id=" and not the start of a longer value.
            if (!keyword.EndsWith("=", StringComparison.Ordinal))
            {
                keyword += "=";
            }
            string label = ParamString.GetValueStartingWith(line, keyword, ";", "");
            // A missing key or an empty value ("Id=;") keeps defaultValue, as does an unparsable
            // value.
            if (ParamString.HasContent(label))
            {
                value = ParamString.ToInt(label, defaultValue);
            }

            return value;
        }

        /// <summary>
        /// parses a data field and returns its string value
        /// </summary>
        /// <param name="line"></param>
        /// <param name="keyword"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static long GetParseValue(string line, string keyword, long defaultValue)
        {
            long value = defaultValue;
            if (!keyword.EndsWith("=", StringComparison.Ordinal))
            {
                keyword += "=";
            }
            string label = ParamString.GetValueStartingWith(line, keyword, ";", "");
            if (ParamString.HasContent(label))
            {
                value = ParamString.ToLong(label, defaultValue);
            }

            return value;
        }

        /// <summary>
        /// parses a data field and returns its string value
        /// </summary>
        /// <param name="line"></param>
        /// <param name="keyword"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static byte GetParseValue(string line, string keyword, byte defaultValue)
        {
            byte value = defaultValue;
            if (!keyword.EndsWith("=", StringComparison.Ordinal))
            {
                keyword += "=";
            }
            string label = ParamString.GetValueStartingWith(line, keyword, ";", "");
            if (ParamString.HasContent(label))
            {
                value = ParamString.ToByte(label, defaultValue);
            }

            return value;
        }


        /// <summary>
        /// parses a data field and returns its string value
        /// </summary>
        /// <param name="line"></param>
        /// <param name="keyword"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static float GetParseValue(string line, string keyword, float defaultValue)
        {
            float value = defaultValue;
            if (!keyword.EndsWith("=", StringComparison.Ordinal))
            {
                keyword += "=";
            }
            string label = ParamString.GetValueStartingWith(line, keyword, ";", "");
            if (ParamString.HasContent(label))
            {
                value = ParamString.ToFloat(label, defaultValue);
            }

            return value;
        }


        /// <summary>
        /// parses a data field and returns its string value
        /// </summary>
        /// <param name="line"></param>
        /// <param name="keyword"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static bool GetParseValue(string line, string keyword, bool defaultValue)
        {
            bool value = defaultValue;
            if (!keyword.EndsWith("=", StringComparison.Ordinal))
            {
                keyword += "=";
            }
            string label = ParamString.GetValueStartingWith(line, keyword, ";", "");
            if (ParamString.HasContent(label))
            {
                value = ParamString.ToBoolean(label, defaultValue);
            }

            return value;
        }


        /// <summary>
        /// parses a data field and returns its string value
        /// </summary>
        /// <param name="line"></param>
        /// <param name="keyword"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static string GetParseValue(string line, string keyword, string defaultValue)
        {
            string value = defaultValue;
            if (!keyword.EndsWith("=", StringComparison.Ordinal))
            {
                keyword += "=";
            }
            string label = ParamString.GetValueStartingWith(line, keyword, ";", "");
            if (ParamString.HasContent(label))
            {
                value = label;
            }

            return value;
        }

        /// <summary>
        /// gets value starting with field sPtt
        /// </summary>
        /// <param name="sStr"></param>
        /// <param name="sPtt"></param>
        /// <param name="cSep"></param>
        /// <param name="sDft"></param>
        /// <returns></returns>
        public static string GetValueStartingWith(string sStr, string sPtt, char cSep, string sDft)
        {
            return GetValueStartingWith(sStr, sPtt, cSep.ToString(), sDft);
        }

        /// <summary>
        /// gets value starting with field sPtt
        /// </summary>
        /// <param name="sStr"></param>
        /// <param name="sPtt"></param>
        /// <param name="sep"></param>
        /// <param name="sDft"></param>
        /// <returns></returns>
        public static string GetValueStartingWith(string sStr, string sPtt, string sep, string sDft)
        {
            // Uses the first case-insensitive occurrence of sPtt at the start of sStr or right
            // after a sep, so a longer key name that ends in sPtt is passed over. The value runs
            // to the next sep, or to the end when there is none.
            string result = sDft;

            int nPos = sStr.IndexOf(sPtt, StringComparison.OrdinalIgnoreCase);
            while (nPos > 0 && !sStr.Substring(0, nPos).EndsWith(sep, StringComparison.OrdinalIgnoreCase))
            {
                nPos = sStr.IndexOf(sPtt, nPos + 1, StringComparison.OrdinalIgnoreCase);
            }
            if (nPos >= 0)
            {
                // The value starts right after the pattern, so sPtt should include its "=".
                string sSubStr = sStr.Substring(nPos + sPtt.Length);
                nPos = sSubStr.IndexOf(sep, StringComparison.OrdinalIgnoreCase);
                if (nPos >= 0)
                {
                    result = sSubStr.Substring(0, nPos);
                }
                else
                {
                    result = sSubStr;
                }
            }
            return result;
        }

        public static bool IsEmpty(string str)
        {
            return (string.IsNullOrEmpty(str));
        }

        public static bool HasContent(string str)
        {
            return (!string.IsNullOrEmpty(str));
        }

        public static string NotNullStr(string value)
        {
            return value ?? "";
        }

        /// <summary>
        /// converts into integer, default value is returned in failure.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="dft"></param>
        /// <returns></returns>
        public static int ToInt(string str, int dft)
        {
            // int.Parse uses the current culture. Overflow, bad format and empty input all return
            // dft.
            if (string.IsNullOrEmpty(str))
            {
                return dft;
            }
            int result = dft;
            try
            {
                result = int.Parse(str);
            }
            catch
            {
                result = dft;
            }
            return result;
        }

        /// <summary>
        /// converts into long, default value is returned in failure.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="dft"></param>
        /// <returns></returns>
        public static long ToLong(string str, long dft)
        {
            if (string.IsNullOrEmpty(str))
            {
                return dft;
            }
            long result = dft;
            try
            {
                result = long.Parse(str);
            }
            catch
            {
                result = dft;
            }
            return result;
        }

        public static float ToFloat(string str, float dft)
        {
            if (string.IsNullOrEmpty(str))
            {
                return dft;
            }
            float result = dft;
            try
            {
                // The decimal separator is a dot whatever the device's culture.
                result = float.Parse(str, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                result = dft;
            }
            return result;
        }

        public static bool ToBoolean(string str, bool dft)
        {
            if (string.IsNullOrEmpty(str))
            {
                return dft;
            }
            bool result = dft;
            // "1" and "0" match exactly. TRUE/YES and FALSE/NO match in any case. Anything else
            // returns dft.
            if (str.Equals("1"))
            {
                result = true;
            }
            else if (str.Equals("0"))
            {
                result = false;
            }
            else
            {
                string str2 = str.ToUpper();
                if (str2.Equals("TRUE") || str2.Equals("YES"))
                {
                    result = true;
                }
                else if (str2.Equals("FALSE") || str2.Equals("NO"))
                {
                    result = false;
                }
            }
            return result;
        }

        public static byte ToByte(string text, byte defaultValue)
        {
            // Null, non-numeric and out-of-range text such as "300" all fall to the default.
            try
            {
                byte value = byte.Parse(text);
                return value;
            }
            catch
            {
                return defaultValue;
            }
        }

        public static DateTime ToDateTime(string text, DateTime defaultValue)
        {
            try
            {
                // Parsed with the current culture. Any failure, including null, returns
                // defaultValue.
                DateTime value = DateTime.Parse(text);
                return value;
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
