/*
 * Tests the sensor download and upload path and the gateway Wi-Fi advertising page, using a
 * simulated Bluetooth central and the shared test server. Connect and Download wrap the
 * event-based agents in TaskCompletionSource objects, so each test can block until the first
 * completion event arrives. Download always connects to the fixed sensor first, then starts a
 * device download and detaches its handler once the download ends. The download test then hands
 * the downloaded buffer to the upload agent and checks that the server received it unchanged. The
 * UI tests drive the configuration page through tapped labels and typed commands, then inspect the
 * advertisements the simulated peripheral recorded.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelneZa;
using EldeLio.AppUtils;
using EldeLio.HbUtils;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;
using Xamarin.Forms;
using Xunit;

namespace Tests.BelneZa
{
    [Collection("StandIn")]
    public class SensorTests
    {
        /// <summary>
        /// Address of the simulated sensor named HB-Sensor-7; Download connects to it, and the
        /// download test expects it back as the tag id.
        /// </summary>
        private const long SensorAddress = 194519553605383;
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own central from
        /// Bt.Setup.
        /// </summary>
        private readonly Ble.SimulatedCentral m_ble = Bt.Setup();
        private readonly Servers.StandInServer m_server;

        public SensorTests(StandInFixture fixture)
        {
            m_server = fixture.Server;
        }

        /// <summary>
        /// Waits up to timeoutMs, ten seconds by default. On a timeout the assertion fails before
        /// Result is read, so a missing event cannot hang the test.
        /// </summary>
        private static T Wait<T>(TaskCompletionSource<T> done, int timeoutMs = 10000)
        {
            Assert.True(done.Task.Wait(timeoutMs), "no result");
            return done.Task.Result;
        }

        /// <summary>
        /// Completes on the first Completed event, and TrySetResult ignores any later ones.
        /// timeoutSecs goes to the agent, while Wait keeps its own ten-second limit.
        /// </summary>
        private HbConnectAgent.ConnectEventArgs Connect(IBTCentralInterface ble, long address, int timeoutSecs = 5)
        {
            var done = new TaskCompletionSource<HbConnectAgent.ConnectEventArgs>();
            var agent = new HbConnectAgent(ble);
            agent.Completed += (s, e) => done.TrySetResult(e);
            agent.Connect(new BNDevice { Name = "HB-Sensor-7", Address = address }, timeoutSecs);
            return Wait(done);
        }

        /// <summary>
        /// A caller can pass an agent to keep its progress handlers or its state across downloads;
        /// otherwise a new one is built on m_ble. The connect assertion runs first, so a failed
        /// connect is not reported as a failed download.
        /// </summary>
        private HbDownloadAgent.DownloadFinishedEventArgs Download(HbDownloadAgent agent = null)
        {
            var done = new TaskCompletionSource<HbDownloadAgent.DownloadFinishedEventArgs>();
            Assert.True(Connect(m_ble, SensorAddress).Success);
            agent = agent ?? new HbDownloadAgent(m_ble);
            EventHandler<HbDownloadAgent.DownloadFinishedEventArgs> finished = (s, e) => done.TrySetResult(e);
            agent.DownloadFinished += finished;
            agent.DownloadDevice(14, false);
            var result = Wait(done);
            // Detaching the handler stops handlers from piling up on an agent that is used for
            // several downloads.
            agent.DownloadFinished -= finished;
            return result;
        }

        [Fact]
        public void ConnectingSucceedsTimesOutOrFailsWithoutBluetooth()
        {
            var connected = Connect(m_ble, SensorAddress);
            Assert.True(connected.Success);
            // The connected device must be classed as a BnSensor, not just reachable.
            Assert.Equal(EBleDevClass.BnSensor, m_ble.GetConnectedDeviceClass());
            // The simulator has no device at this address, so the connect fails; the one-second
            // agent timeout keeps the wait short.
            Assert.False(Connect(m_ble, 0x123456, 1).Success);
            // A null central must report failure through Completed rather than throw.
            Assert.False(Connect(null, SensorAddress).Success);
        }

        [Fact]
        public void RecordedDataIsDownloadedErasedAndUploaded()
        {
            // This local address must come back in the downloaded header at offset 16.
            AppCache.Settings.LocalAddress = 0x0C0FFEE00001;
            var sensor = m_ble.Devices.Single(d => d.Name == "HB-Sensor-7");
            // The recording is captured first because the download erases it on the sensor.
            byte[] recording = sensor.Recording;
            var agent = new HbDownloadAgent(m_ble);
            float progress = 0;
            // Keeps only the last progress report, which must be exactly 1 once the download ends.
            agent.DownloadProgress += (s, e) => progress = e.Progress;
            var result = Download(agent);
            Assert.True(result.Success);
            Assert.Equal(1f, progress);
            Assert.Equal((ulong)SensorAddress, result.TagId);
            // The buffer is a 26-byte header followed by the untouched recording. The header holds
            // ten fixed bytes, the sensor's tag id read at offset 10 and the local address read at
            // offset 16.
            Assert.Equal(26 + recording.Length, result.Bytes.Length);
            Assert.Equal(new byte[] { 1, 0, 0, 0, 2, 1, 0, 0, 0, 16 }, result.Bytes[..10]);
            Assert.Equal(SensorAddress, BinUtils.PayloadBytesToTagId(result.Bytes, 10));
            Assert.Equal(0x0C0FFEE00001, BinUtils.PayloadBytesToTagId(result.Bytes, 16));
            Assert.Equal(recording, result.Bytes[26..]);
            // Some command whose second byte is 36 must have reached the sensor, and afterwards
            // the sensor's recording is empty.
            Assert.Contains(sensor.Commands, c => c[1] == 36);
            Assert.Empty(sensor.Recording);

            var sent = new TaskCompletionSource<SensorDataUploadAgent.SendFinishedEventArgs>();
            var upload = new SensorDataUploadAgent();
            upload.SendFinished += (s, e) => sent.TrySetResult(e);
            upload.SendCollectedData(result.Bytes, SensorAddress, "2.4.1204", true);
            Assert.True(Wait(sent).Success);
            // The server stores the upload under a name holding this fragment, including the
            // version string passed above; the stored bytes must equal the downloaded buffer.
            Assert.Equal(result.Bytes, m_server.GatewayUpload.Files.Single(f => f.Key.Contains("_B0EA1CE4FF07_dl_s90_v2.4.1204")).Value);

            var empty = new TaskCompletionSource<SensorDataUploadAgent.SendFinishedEventArgs>();
            var nothing = new SensorDataUploadAgent();
            nothing.SendFinished += (s, e) => empty.TrySetResult(e);
            // An empty buffer is refused through SendFinished with Success false, not by an
            // exception.
            nothing.SendCollectedData(new byte[0], SensorAddress, "2.4.1204", true);
            Assert.False(Wait(empty).Success);
        }

        [Fact]
        public void NoDataGivesNoBufferAndAnOversizedRecordingIsRefused()
        {
            var sensor = m_ble.Devices.Single(d => d.Name == "HB-Sensor-7");
            var agent = new HbDownloadAgent(m_ble);
            // The first download takes and erases the recording. A second download with the same
            // agent therefore still succeeds, but yields a null buffer rather than an empty array.
            Assert.True(Download(agent).Success);
            var none = Download(agent);
            Assert.True(none.Success);
            Assert.Null(none.Bytes);

            // A 70000-byte recording makes the download fail. Download builds a fresh agent for
            // this call.
            sensor.Recording = new byte[70000];
            Assert.False(Download().Success);
        }

        [Fact]
        public void GatewayWiFiIsConfiguredOverAdvertising()
        {
            // Assigning a fresh settings object clears shared state and keeps a reference for
            // checking what the page writes into it. The test resets it again at the end.
            var settings = AppCache.Settings.BtWaspFullSettings = new WaspFullSettings();
            var page = Ui.Open(new WiFiConfigurationPage(0x0A1B2C3D4E5F));
            Assert.Contains("0A1B2C3D4E5F", Ui.Text);
            Ui.Tap("(Start)");
            // Start with an empty SSID is refused with this length message, so nothing is
            // advertised before settings are entered.
            Ui.WaitFor("The SSID must have 1 to 32 characters");

            Ui.Do("menu 1");
            Ui.WaitFor("==== Wi-Fi settings ====");
            Ui.Tap("Wi-Fi SSID");
            Ui.Do("Kitchen");
            Ui.Tap("Wi-Fi password");
            Ui.Do("secret123");
            Ui.Tap("Security type");
            Ui.WaitFor("Open");
            Ui.Tap("Sending interval");
            Ui.Do("30");
            Ui.Tap("IP address");
            Ui.Tap("IP type");
            // The IP type tap comes between the two IP address taps before a value is typed; the
            // typed address later appears as packet 7.
            Ui.Tap("IP address");
            Ui.Do("10.0.0.9");
            Ui.Do("back");
            Ui.WaitFor("10.0.0.9");
            Ui.Tap("(Accept)");
            Ui.WaitFor("==== Wi-Fi Configuration ====");
            Ui.WaitFor("30 min");
            Assert.Equal(GatewayConfig.EWifiAuthType.Open, settings.SecurityType);

            var packets = settings.BuildConfigPackets();
            // BuildCfgAdvertisementString formats packet index i as the address, the one-based
            // number i + 1, the item's numeric id and the value. So index 1 is number 2, the
            // password, and index 6 is number 7, the static IP.
            Assert.Equal(9, packets.Count);
            Assert.Equal("0A1B2C3D4E5F:2:" + (int)EGatewayConfigItems.WifiPassword_1 + ":secret123", settings.BuildCfgAdvertisementString(packets, 1));
            Assert.Equal("0A1B2C3D4E5F:7:" + (int)EGatewayConfigItems.WifiStaticIP_1 + ":10.0.0.9", settings.BuildCfgAdvertisementString(packets, 6));

            Ui.Tap("(Start)");
            // The first advertisement is the header S:9, which announces the nine packets.
            Ui.WaitFor(">> [0A1B2C3D4E5F:S:9]");
            // Stopped and started again before the loop wakes: the header still takes its 30 s.
            Ui.Tap("(Stop)");
            Ui.Tap("(Start)");
            // The SSID packet appears only after the header's slot has run out, hence the
            // 40-second wait.
            Ui.WaitFor(">> [0A1B2C3D4E5F:1:" + (int)EGatewayConfigItems.WifiSSID_1 + ":Kitchen]", 40000);
            Ui.WaitFor("Wi-Fi SSID 1/9");
            Assert.Contains("(progress ", Ui.Text);
            Ui.Tap("(Stop)");
            var adverts = Ble.SimulatedBle.Peripheral.Advertisements;
            // The header appears twice, once for each Start, before packet 1. The second header
            // lasted about 30 s, accepted between 29 and 40.
            Assert.Equal(new[] { "0A1B2C3D4E5F:S:9", "0A1B2C3D4E5F:S:9", "0A1B2C3D4E5F:1:" + (int)EGatewayConfigItems.WifiSSID_1 + ":Kitchen" }, adverts.Select(a => a.Payload));
            Assert.InRange(adverts[1].Duration.TotalSeconds, 29, 40);
            // The password is advertised as packet 2 but never shown in the page text.
            Assert.DoesNotContain("secret123", Ui.Text);
            AppCache.Settings.BtWaspFullSettings = new WaspFullSettings();
        }

        [Fact]
        public void AdvertisingIsRefusedWithBluetoothOff()
        {
            var settings = AppCache.Settings.BtWaspFullSettings = new WaspFullSettings { Ssid = "Kitchen", Pass = "secret123" };
            // With the peripheral powered off, Start shows the power message and no advertisement
            // is recorded.
            Ble.SimulatedBle.Peripheral.BluetoothOn = false;
            Ui.Open(new WiFiConfigurationPage(0x0A1B2C3D4E5F));
            Ui.Tap("(Start)");
            Ui.WaitFor("Bluetooth not powered on");
            Assert.Empty(Ble.SimulatedBle.Peripheral.Advertisements);
            AppCache.Settings.BtWaspFullSettings = new WaspFullSettings();
        }
    }
}
