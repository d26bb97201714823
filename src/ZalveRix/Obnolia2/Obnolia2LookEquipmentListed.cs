/*
 * Presents a listed piece of equipment as a look item, with a trimmed name, fixed equipment and
 * reheating flags, and temperature limits read from its holding profile. Each limit getter picks
 * the Celsius or Fahrenheit field of the holding or danger band and narrows it to float. It
 * returns null when the profile or the band is missing.
 */
using System;

namespace ZalveRix.Obnolia2
{
    /// <summary>
    /// Obnolia2 Channel_Look_EquipmentListed
    /// </summary>
    public class Obnolia2LookEquipmentListed : IObnolia2LookItem
    {
        public long id { get; set; }
        public string description { get; set; }
        public string cd { get; set; }
        public bool tempReadingAutomated { get; set; }
        public Obnolia2HoldingProfile lookTemperatureHoldingProfile { get; set; }

        public string GetName()
        {
            // Null or blank descriptions give an empty string; otherwise surrounding whitespace is
            // removed.
            if (!string.IsNullOrWhiteSpace(description))
            {
                return description.Trim();
            }
            return string.Empty;
        }

        /// <summary>
        /// Always true for this type, while IsReheatingAllowed is always false.
        /// </summary>
        public bool IsEquipment
        {
            get { return true; }
        }

        public bool IsReheatingAllowed
        {
            get { return false; }
        }

        public Obnolia2HoldingProfile GetHoldingProfile()
        {
            return this.lookTemperatureHoldingProfile;
        }

        /// <summary>
        /// With no profile the code is Other, the same value GetCode gives for an unknown cd.
        /// </summary>
        public Obnolia2HoldingProfile.ECode GetHoldingProfileCode()
        {
            if (this.lookTemperatureHoldingProfile == null)
            {
                return Obnolia2HoldingProfile.ECode.Other;
            }
            else
            {
                return this.lookTemperatureHoldingProfile.GetCode();
            }
        }

        public float? GetMinHoldingTemperature(bool isCelsius)
        {
            double? v = null;
            Obnolia2HoldingProfile profile = this.GetHoldingProfile();
            if (profile != null)
            {
                // Example: minTemperatureC 3 with isCelsius true returns 3f, and a profile whose
                // holdingTemperature is null returns null.
                v = (isCelsius ? profile.holdingTemperature?.minTemperatureC : profile.holdingTemperature?.minTemperatureF);
            }
            if (!v.HasValue)
            {
                return null;
            }
            // The double is narrowed to float, which can lose precision for values with many
            // digits.
            return (float)v.Value;
        }

        public float? GetMaxHoldingTemperature(bool isCelsius)
        {
            double? v = null;
            Obnolia2HoldingProfile profile = this.GetHoldingProfile();
            if (profile != null)
            {
                v = (isCelsius ? profile.holdingTemperature?.maxTemperatureC : profile.holdingTemperature?.maxTemperatureF);
            }
            if (!v.HasValue)
            {
                return null;
            }
            return (float)v.Value;
        }

        /// <summary>
        /// The danger getters mirror the holding ones but read dangerTemperature.
        /// </summary>
        public float? GetMinDangerTemperature(bool isCelsius)
        {
            double? v = null;
            Obnolia2HoldingProfile profile = this.GetHoldingProfile();
            if (profile != null)
            {
                v = (isCelsius ? profile.dangerTemperature?.minTemperatureC : profile.dangerTemperature?.minTemperatureF);
            }
            if (!v.HasValue)
            {
                return null;
            }
            return (float)v.Value;
        }

        public float? GetMaxDangerTemperature(bool isCelsius)
        {
            double? v = null;
            Obnolia2HoldingProfile profile = this.GetHoldingProfile();
            if (profile != null)
            {
                v = (isCelsius ? profile.dangerTemperature?.maxTemperatureC : profile.dangerTemperature?.maxTemperatureF);
            }
            if (!v.HasValue)
            {
                return null;
            }
            return (float)v.Value;
        }
    }
}
