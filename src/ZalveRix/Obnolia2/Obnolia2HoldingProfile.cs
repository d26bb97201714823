/*
 * Describes a temperature holding profile with a code, a name and two temperature bands, holding
 * and danger, and turns the text code into an ECode value.
 */
using System;

namespace ZalveRix.Obnolia2
{
    /// <summary>
    /// Obnolia2 Channel_Look_TemperatureHoldingProfile
    /// </summary>
    public class Obnolia2HoldingProfile
    {
        /// <summary>
        /// Other comes first, so it is also the enum's default value.
        /// </summary>
        public enum ECode
        {
            Other,
            Refrigerated,
            Frozen,
            FrozenDry,
            Hot,
            HotLow,
            H12,
            HotCritical,
            H2,
            H2xH4,
            H4,
            H24,
            FAC,
        }

        public string cd { get; set; }
        public string name { get; set; }
        /// <summary>
        /// The danger band and the holding band share one type, with bounds in both scales.
        /// </summary>
        public Obnolia2HoldingProfileTemperature dangerTemperature { get; set; }
        public Obnolia2HoldingProfileTemperature holdingTemperature { get; set; }
        public long updatedDateTime { get; set; }

        public ECode GetCode()
        {
            if (this.cd == null)
            {
                return Obnolia2HoldingProfile.ECode.Other;
            }
            // The code is upper-cased before matching, so "h_2x4" maps to H2xH4 just as "H_2X4"
            // does.
            switch (this.cd.ToUpper())
            {
                case "C":
                    return Obnolia2HoldingProfile.ECode.Refrigerated;
                case "F":
                    return Obnolia2HoldingProfile.ECode.Frozen;
                case "F_DRY":
                    return Obnolia2HoldingProfile.ECode.FrozenDry;
                case "H":
                    return Obnolia2HoldingProfile.ECode.Hot;
                case "H_LOW":
                    return Obnolia2HoldingProfile.ECode.HotLow;
                case "H_12":
                    return Obnolia2HoldingProfile.ECode.H12;
                case "H_CR":
                    return Obnolia2HoldingProfile.ECode.HotCritical;
                case "H_2":
                    return Obnolia2HoldingProfile.ECode.H2;
                case "H_2X4":
                    return Obnolia2HoldingProfile.ECode.H2xH4;
                case "H_4":
                    return Obnolia2HoldingProfile.ECode.H4;
                case "H_24":
                    return Obnolia2HoldingProfile.ECode.H24;
                case "FAC":
                    return Obnolia2HoldingProfile.ECode.FAC;
                // A null code, handled above, and any unlisted code both give Other, so unknown
                // text never raises an exception here.
                default:
                    return ECode.Other;
            }
        }
    }
}
