using EldeLio.Utils;
using Xamarin.Forms;

namespace EldeLio.TempProbe
{
    /// <summary>
    /// What a probe page is asked to measure and how it shows it. Limits are in °C, with their own
    /// °F limits when ForceIndependentTempUnits is set; a null limit leaves that side open.
    /// </summary>
    public class TempProbeParameters
    {
        public ETempProbeType ProbeType { get; set; }
        public long LastUsedProbe { get; set; }
        public float? MinTemperature { get; set; }
        public float? MaxTemperature { get; set; }
        public float? MinTemperatureF { get; set; }
        public float? MaxTemperatureF { get; set; }
        public bool ForceIndependentTempUnits { get; set; }
        public bool ViewCelsius { get; set; } = true;
        public bool ShowEmptyButton { get; set; } = true;
        public bool AllowManualInput { get; set; }
        public bool ShowPassFail { get; set; } = true;
        public bool ShowBattery { get; set; }
        public bool DemoMode { get; set; }
        public string ProductName { get; set; }
        public string ProductImageSource { get; set; }
        public byte[] ProductImageBytes { get; set; }
        /// <summary>
        /// Shown on the probe page when it is used for a calibration check.
        /// </summary>
        public string CalibrationText { get; set; }
        public Color ColorTempOk { get; set; } = Color.Green;
        public Color ColorTempTooHot { get; set; } = Color.Red;
        public Color ColorTempTooCold { get; set; } = Color.Blue;
        public Color ColorTempUnknown { get; set; } = Color.Gray;

        /// <summary>
        /// The limits in °C for the unit shown: the °F limits converted when the units are
        /// independent and °F is shown, else the °C limits.
        /// </summary>
        public void CalcMinMaxTempCelsius(bool viewCelsius, out float? min, out float? max)
        {
            if (ForceIndependentTempUnits && !viewCelsius)
            {
                min = MinTemperatureF.HasValue ? TemperatureUtils.ToCelsius(MinTemperatureF.Value) : (float?)null;
                max = MaxTemperatureF.HasValue ? TemperatureUtils.ToCelsius(MaxTemperatureF.Value) : (float?)null;
            }
            else
            {
                min = MinTemperature;
                max = MaxTemperature;
            }
        }

        /// <summary>
        /// Checks a reading in °C against the limits of the unit shown.
        /// </summary>
        public TemperatureUtils.EThermalState IsInRange(float temperatureCelsius, bool viewCelsius)
        {
            CalcMinMaxTempCelsius(viewCelsius, out float? min, out float? max);
            return TemperatureUtils.CheckTemperaturePass(temperatureCelsius, min, max);
        }
    }
}
