/*
 * Runs the temperature probe page and the probe utilities against the simulated Bluetooth central,
 * whose devices the tests change to steer readings, button presses, dropouts and Bluetooth power.
 * Each test opens the page over a Log or Login root page, waits for the reading text and acts on
 * it. The root's title coming back shows that the page closed. Results from the page's Complete
 * event land in m_result.
 */
using System.Linq;
using BelneZa;
using EldeLio.AppUtils;
using EldeLio.Models.RptObjects;
using EldeLio.TempProbe;
using Xamarin.Forms;
using Xunit;

namespace Tests.BelneZa
{
    [Collection("StandIn")]
    public class ProbeTests
    {
        /// <summary>
        /// xUnit builds the class anew for each test, so every test gets a freshly set up simulated
        /// stack and may change it freely.
        /// </summary>
        private readonly Ble.SimulatedCentral m_ble = Bt.Setup();
        private TempProbeResultEventArgs m_result;

        private TempProbeBnPage OpenProbePage(ETempProbeType type)
        {
            // 0 to 5 °C is the expected range that readings are judged against as Pass, Too cold
            // or Too hot. Manual input adds the pencil button, and ShowBattery adds the battery
            // text.
            var page = new TempProbeBnPage(new TempProbeParameters
            {
                ProbeType = type, ProductName = "Chicken salad", MinTemperature = 0, MaxTemperature = 5,
                AllowManualInput = true, ShowBattery = true,
            });
            page.Complete += (s, e) => m_result = e;
            var root = Ui.Open(new ContentPage { Title = "Log" });
            Ui.Screen.Invoke(() => root.Navigation.PushAsync(page));
            return page;
        }

        [Fact]
        public void ScanModeReadsTheAdvertisingProbeTogglesUnitsMovesToTheNextAndAccepts()
        {
            OpenProbePage(ETempProbeType.SafeTempsKTypeAdvert);
            Ui.WaitFor("3.4°C");
            Assert.Contains("Pass", Ui.Text);
            Ui.WaitFor("00:00:0B:0A:09:08 (battery: 87%)");
            Ui.WaitFor("Probe (2)");
            Ui.Tap("Probe (2)");
            // The second probe reads -19.2 °C, below the minimum of 0.
            Ui.WaitFor("-19.2°C");
            Assert.Contains("Too cold!", Ui.Text);
            Ui.Do("menu 1");
            // menu 1 switches to Fahrenheit: -19.2 × 9/5 + 32 = -2.56, shown as -2.6°F, and the 0
            // to 5 °C range becomes 32.0 to 41.0 °F.
            Ui.WaitFor("-2.6°F");
            Assert.Contains("Expected: 32.0°F to 41.0°F", Ui.Text);
            Ui.Tap("(Accept)");
            Ui.WaitFor("==== Log ====");
            Assert.Equal(TempProbeResultEventArgs.EProbeResult.Accepted, m_result.Accepted);
            Assert.Equal(-19.2f, m_result.Temperature);
            // The result carries the second probe, the one tapped last, and ViewCelsius false
            // records the switch of unit.
            Assert.Equal(0x0B0A0909, m_result.ProbeAddress);
            Assert.Equal(64, m_result.BatteryLevel);
            Assert.False(m_result.ViewCelsius);
            Assert.Empty(Ui.Screen.Errors);
        }

        [Fact]
        public void EmptyAndManualEntryWithABadNumberRefused()
        {
            OpenProbePage(ETempProbeType.SafeTempsKTypeAdvert);
            Ui.WaitFor("(Empty)");
            Ui.Tap("(Empty)");
            Ui.WaitFor("==== Log ====");
            Assert.Equal(TempProbeResultEventArgs.EProbeResult.Empty, m_result.Accepted);

            OpenProbePage(ETempProbeType.SafeTempsKTypeAdvert);
            Ui.WaitFor("btn_pencil_128.png");
            Ui.Tap("btn_pencil_128.png");
            Ui.WaitFor("Expected: 0.0°C to 5.0°C");
            // A value that is not a number is refused with a notice while the page stays open, so
            // the pencil is tapped again.
            Ui.Do("abc");
            Ui.WaitForNotice("* Invalid number: [abc]");
            Ui.Tap("btn_pencil_128.png");
            // 6.25 lies above the 5 °C maximum yet is still returned, marked Manual and with no
            // probe address.
            Ui.Do("6.25");
            Ui.WaitFor("==== Log ====");
            Assert.Equal(6.25f, m_result.Temperature);
            Assert.Equal(SPSampleTemperature.ESampleSourceType.Manual, m_result.Source);
            Assert.Equal(0, m_result.ProbeAddress);
        }

        [Fact]
        public void ConnectModeReadsTheSmartProbeAndItsButtonAccepts()
        {
            OpenProbePage(ETempProbeType.SmartKType);
            Ui.WaitFor("64.5°C");
            Assert.Contains("Too hot!", Ui.Text);
            Ui.WaitFor("Battery: 72%");
            // Setting the simulated button to pressed accepts the reading without any tap.
            m_ble.Devices.Single(d => d.Name == "FTSP-001").ButtonState = 1;
            Ui.WaitFor("==== Log ====");
            Assert.Equal(64.5f, m_result.Temperature);
            Assert.Equal(0xFF0101FF0101L, m_result.ProbeAddress);
        }

        [Fact]
        public void ConnectModeEndsTheConnectorWithAFailureWhenBluetoothIsOff()
        {
            // With Bluetooth off, the connect-mode page shows the failure instead of a reading.
            m_ble.BluetoothOn = false;
            OpenProbePage(ETempProbeType.SmartKType);
            Ui.WaitFor("Failed to connect");
        }

        [Fact]
        public void ConnectModeReadsATAProbeItsBatteryAndLightsItsPassLamp()
        {
            // Removing the FTSP-001 device leaves TAP-042 as the probe the connector reads.
            m_ble.Devices.RemoveAll(d => d.Name == "FTSP-001");
            OpenProbePage(ETempProbeType.SmartKType);
            Ui.WaitFor("4.1°C");
            Ui.WaitFor("Battery: 91%");
            var probe = m_ble.Devices.Single(d => d.Name == "TAP-042");
            // The page has to keep the probe alive and, for a 4.1 °C reading inside 0 to 5 °C,
            // send signal state 1.
            Assert.Contains(probe.Commands, c => c[0] == BleDevTAProbe.CmdKeepAlive);
            Assert.Contains(probe.Commands, c => c.SequenceEqual(new byte[] { BleDevTAProbe.CmdSignalState, 1 }));
            Ui.Tap("(Accept)");
            Ui.WaitFor("==== Log ====");
            Assert.Equal(0xFF0101FF0103L, m_result.ProbeAddress);
        }

        [Fact]
        public void QuickTempQualityTestAndCalibrationFromTheProbeUtilities()
        {
            var root = Ui.Open(new ContentPage { Title = "Login" });
            // -999 for both limits sets no range, which shows as Expected: any temperature.
            Ui.Screen.Invoke(() => TempProbeUtils.PerformQuickTemp(root.Navigation, ETempProbeType.SafeTempsKTypeAdvert, -999f, -999f, null));
            Ui.WaitFor("Expected: any temperature");
            Assert.Contains("Quick temp", Ui.Text);
            Ui.WaitFor("3.4°C");
            Ui.Tap("(Accept)");
            Ui.WaitFor("==== Login ====");
            // Accepting in quick temp records the probe as LastUsedProbe, which is reset at the
            // end of the test.
            Assert.Equal(0x0B0A0908, AppCache.Settings.LastUsedProbe);

            // Sets MissEvery to 4 on every simulated device, and the quality test still rates GOOD
            // within the longer wait of 15000.
            m_ble.Devices.ForEach(d => d.MissEvery = 4);
            Ui.Screen.Invoke(() => TempProbeUtils.TestBleQuality(root.Navigation, ETempProbeType.SafeTempsKTypeAdvert));
            Ui.WaitFor("Quality: GOOD", 15000);
            // Answering 2 closes the quality test back to the Login page.
            Ui.Do("2");
            Ui.WaitFor("==== Login ====");

            // A reading of 0.4 °C in ice water gives an offset of +0.4 °C from the 0 °C reference.
            m_ble.Devices.Single(d => d.Name == "bnp-Probe-1").Temperature = 0.4f;
            Ui.Screen.Invoke(() => TempProbeUtils.PerformProbeCalibration(root.Navigation, ETempProbeType.SafeTempsKTypeAdvert, null, new TempProbeUtils.CalibrationVisuals()));
            Ui.WaitFor("Put the probe in ice water (0 °C)");
            Ui.WaitFor("0.4°C");
            Assert.Contains("Pass", Ui.Text);
            Ui.Tap("(Accept)");
            Ui.WaitFor("==== Login ====");
            Ui.WaitForNotice("* Offset from the reference: +0.4 °C");
            // Clears the probe saved by the quick temp step, so later tests start with none.
            AppCache.Settings.LastUsedProbe = 0;
        }
    }
}
