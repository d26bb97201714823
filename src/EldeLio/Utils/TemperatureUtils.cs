using System;
using System.Globalization;

namespace EldeLio.Utils
{
    /// <summary>
    /// Temperature conversions, checks and labels. Values are in Celsius unless a name says
    /// otherwise; -999 (or lower) stands for "no value".
    /// </summary>
    public static class TemperatureUtils
    {
        public const float NoValue = -999f;

        public enum EThermalState
        {
            NA,
            OK,
            TooCold,
            TooHot
        }

        public static float ToCelsius(float fahrenheit)
        {
            return (fahrenheit - 32f) * 5f / 9f;
        }

        public static float ToFahrenheit(float celsius)
        {
            return celsius * 9f / 5f + 32f;
        }

        /// <summary>
        /// A Celsius value in the display units, rounded to one decimal when asked.
        /// </summary>
        public static decimal GetTemperatureInUnits(decimal celsius, bool isCelsius, bool roundOneDecimal)
        {
            decimal val = isCelsius ? celsius : celsius * 9m / 5m + 32m;
            return roundOneDecimal ? Math.Round(val, 1) : val;
        }

        public static decimal? GetTemperatureInUnitsNullable(decimal? celsius, bool isCelsius, bool roundOneDecimal)
        {
            if (celsius == null)
                return null;
            return GetTemperatureInUnits(celsius.Value, isCelsius, roundOneDecimal);
        }

        public static string GetUnitsLabel(bool isCelsius)
        {
            return isCelsius ? "°C" : "°F";
        }

        public static bool IsTempValid(double? temp)
        {
            return temp.HasValue && !double.IsNaN(temp.Value) && temp.Value > NoValue;
        }

        /// <summary>
        /// TooCold below min, TooHot above max, OK otherwise; a missing bound leaves that side
        /// open, and a missing reading gives NA.
        /// </summary>
        public static EThermalState CheckTemperaturePass(float temp, float? min, float? max)
        {
            if (!IsTempValid(temp))
                return EThermalState.NA;
            if (IsTempValid(min) && temp < min.Value)
                return EThermalState.TooCold;
            if (IsTempValid(max) && temp > max.Value)
                return EThermalState.TooHot;
            return EThermalState.OK;
        }

        /// <summary>
        /// True when the reading lies within [min, max], a missing bound leaving that side open.
        /// With no bound at all there is no range, so nothing is in it.
        /// </summary>
        public static bool CheckTemperatureInRange(float temp, float? min, float? max)
        {
            if (!IsTempValid(temp) || (!IsTempValid(min) && !IsTempValid(max)))
                return false;
            return (!IsTempValid(min) || temp >= min.Value) && (!IsTempValid(max) || temp <= max.Value);
        }

        /// <summary>
        /// -1 too cold, +1 too hot, 0 otherwise.
        /// </summary>
        public static int GetThermalStateCode(EThermalState state)
        {
            switch (state)
            {
            case EThermalState.TooCold:
                return -1;
            case EThermalState.TooHot:
                return 1;
            default:
                return 0;
            }
        }

        /// <summary>
        /// A Celsius reading in the display units, e.g. "-18.0°F"; emptyText for an entry marked
        /// empty, missedText when there is no reading.
        /// </summary>
        public static string GetTemperatureLabel(float? tempCelsius, bool isCelsius, bool isEmpty, string emptyText, string missedText)
        {
            if (isEmpty)
                return emptyText;
            if (!IsTempValid(tempCelsius))
                return missedText;
            return FormatInUnits(tempCelsius.Value, isCelsius);
        }

        /// <summary>
        /// "2.0°C to 8.0°C" from Celsius bounds; "≥ 2.0°C" or "≤ 8.0°C" with one bound, anyWord
        /// with none.
        /// </summary>
        public static string GetTemperatureRangeLabel(float? minCelsius, float? maxCelsius, bool isCelsius, string toWord, string anyWord)
        {
            bool hasMin = IsTempValid(minCelsius);
            bool hasMax = IsTempValid(maxCelsius);
            if (hasMin && hasMax)
                return FormatInUnits(minCelsius.Value, isCelsius) + " " + toWord + " " + FormatInUnits(maxCelsius.Value, isCelsius);
            if (hasMin)
                return "≥ " + FormatInUnits(minCelsius.Value, isCelsius);
            if (hasMax)
                return "≤ " + FormatInUnits(maxCelsius.Value, isCelsius);
            return anyWord;
        }

        private static string FormatInUnits(float celsius, bool isCelsius)
        {
            float val = isCelsius ? celsius : ToFahrenheit(celsius);
            return val.ToString("F1", CultureInfo.InvariantCulture) + GetUnitsLabel(isCelsius);
        }
    }
}
