using EldeLio.AppUtils;
using EldeLio.TempProbe;
using EldeLio.Utils;
using Xamarin.Forms;

namespace BelneZa
{
    /// <summary>
    /// Opens the probe pages for the app's own probe jobs: the Bluetooth quality test, a quick
    /// reading and a calibration check.
    /// </summary>
    public static class TempProbeUtils
    {
        /// <summary>
        /// What a calibration check shows: the reference the probe is put in and how far its
        /// reading may be from it.
        /// </summary>
        public class CalibrationVisuals
        {
            public float ReferenceCelsius { get; set; } = 0f;
            public float ToleranceCelsius { get; set; } = 1f;
            public string Instructions { get; set; } = Xlt.M("CALIB_ICE_BATH", "Put the probe in ice water (0 °C)");
        }

        public static void TestBleQuality(INavigation navigation, ETempProbeType probeType)
        {
            var page = new BleQualityTestPage(NewParameters(probeType, Xlt.M("LOGIN_BLE_QUALITY", "Bluetooth quality test")));
            page.Complete += (s, e) => AppCache.PersistProbeState(e.ProbeAddress, e.BatteryLevel, e.ViewCelsius);
            navigation.PushAsync(page);
        }

        /// <summary>
        /// A reading with the probe outside any log; limits of -999 leave that side open.
        /// </summary>
        public static void PerformQuickTemp(INavigation navigation, ETempProbeType probeType, float minCelsius, float maxCelsius, string productName)
        {
            var parameters = NewParameters(probeType, productName ?? Xlt.M("LOGIN_QUICKTEMP", "Quick temp"));
            parameters.MinTemperature = minCelsius;
            parameters.MaxTemperature = maxCelsius;
            OpenProbePage(navigation, parameters, null);
        }

        /// <summary>
        /// The probe is read in a reference bath; Pass means it is within tolerance, and the
        /// offset from the reference is shown when the reading is accepted.
        /// </summary>
        public static void PerformProbeCalibration(INavigation navigation, ETempProbeType probeType, string productName, CalibrationVisuals visuals)
        {
            var parameters = NewParameters(probeType, productName ?? Xlt.M("LOGIN_CALIBRATION", "Calibration"));
            parameters.MinTemperature = visuals.ReferenceCelsius - visuals.ToleranceCelsius;
            parameters.MaxTemperature = visuals.ReferenceCelsius + visuals.ToleranceCelsius;
            parameters.CalibrationText = visuals.Instructions;
            OpenProbePage(navigation, parameters, reading =>
                UIUtils.Toast(string.Format(Xlt.M("CALIB_OFFSET", "Offset from the reference: {0}"),
                    (reading - visuals.ReferenceCelsius).ToString("+0.0;-0.0;0.0") + " °C"), 4000));
        }

        private static TempProbeParameters NewParameters(ETempProbeType probeType, string productName)
        {
            return new TempProbeParameters
            {
                ProbeType = probeType,
                ProductName = productName,
                ViewCelsius = AppCache.Settings.UseCelsius,
                LastUsedProbe = AppCache.Settings.LastUsedProbe,
                ShowEmptyButton = false,
                ShowBattery = true,
            };
        }

        private static void OpenProbePage(INavigation navigation, TempProbeParameters parameters, System.Action<float> accepted)
        {
            var page = new TempProbeBnPage(parameters);
            page.Complete += (s, e) =>
            {
                AppCache.PersistProbeState(e.ProbeAddress, e.BatteryLevel, e.ViewCelsius);
                if (e.Accepted == TempProbeResultEventArgs.EProbeResult.Accepted)
                    accepted?.Invoke(e.Temperature);
            };
            navigation.PushAsync(page);
        }
    }
}
