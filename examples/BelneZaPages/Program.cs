/*
 * Builds one BelneZa page from a command-line word, wires its result events to console notices and
 * runs it on a console screen, or for hbsensor drives the Bluetooth agents directly. Main first
 * runs the Forms, dialog and simulated Bluetooth setup inside the screen's Invoke and then calls
 * Open; a null page from Open means the word has no page. The hbsensor path chains three agents,
 * connect, download and upload, and waits for each by blocking on a TaskCompletionSource that the
 * agent's completion event fills.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelneZa;
using EldeLio.Events;
using EldeLio.HbUtils;
using EldeLio.TempProbe;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

// Opens one of BelneZa's pages on the console screen, as a calling program would.
// Usage: BelneZaPages checklist|dhcp|hires|webview|probe|smartprobe|quality|wifi, or
// BelneZaPages hbsensor <upload-server-url> to download the HB sensor and upload its data.
static class Program
{
    /// <summary>
    /// The HB sensor of the simulated devices, "HB-Sensor-7".
    /// </summary>
    const long HbSensorAddress = 194519553605383;

    /// <summary>
    /// Returns null for any name without a case, including "" and "hbsensor"; Main takes that null
    /// as the cue for its usage text or the sensor run.
    /// </summary>
    static Page Open(string name)
    {
        switch (name)
        {
        case "checklist":
            var items = new List<CheckListItem>
            {
                new CheckListItem { Key = 1, Label = "Walk-in cooler", DetailText = "Kitchen" },
                new CheckListItem { Key = 2, Label = "Freezer", DetailText = "Back store" },
                new CheckListItem { Key = 3, Label = "Soup well", DetailText = "Front counter" },
            };
            var checkList = new CheckListPage(items, "Units to check", true);
            // Lists the labels of the checked items only: with Freezer and Soup well ticked, the
            // notice reads "Accepted: Freezer, Soup well".
            checkList.Accepted += (s, e) => ConsoleScreen.Current.Notice("Accepted: " + string.Join(", ", e.Items.FindAll(i => i.IsChecked).ConvertAll(i => i.Label)));
            return checkList;
        case "dhcp":
            return new WiFiDhcpEditorPage(new DhcpSettings());
        case "hires":
            var hiRes = new SensorSettingsHiResPage(new HBTempSettings());
            hiRes.Completed += (s, e) => ConsoleScreen.Current.Notice($"Saved: enabled {e.Settings.HiResTempEnabled}, every {e.Settings.HiResTempItvSecs} s, {e.Settings.HiResTempMinCels} to {e.Settings.HiResTempMaxCels} °C");
            return hiRes;
        case "webview":
            return new BelneZa.UI.WebviewPage("Help", "file:///usr/share/doc/");
        case "probe":
        case "smartprobe":
            // Both names share one page, and the ternary picks the probe type:
            // SafeTempsKTypeAdvert for probe and SmartKType for smartprobe, each with limits of 0
            // to 5 °C.
            var probe = new TempProbeBnPage(new TempProbeParameters
            {
                ProbeType = name == "probe" ? ETempProbeType.SafeTempsKTypeAdvert : ETempProbeType.SmartKType,
                ProductName = "Chicken salad", MinTemperature = 0, MaxTemperature = 5, AllowManualInput = true, ShowBattery = true,
            });
            probe.Complete += (s, e) => ConsoleScreen.Current.Notice($"{e.Accepted}: {e.Temperature} °C from {e.ProbeAddress:X12}");
            return probe;
        case "wifi":
            return new WiFiConfigurationPage(0x0A1B2C3D4E5F);
        case "quality":
            var quality = new BleQualityTestPage(new TempProbeParameters { ShowBattery = true });
            quality.Complete += (s, e) => ConsoleScreen.Current.Notice($"{e.Accepted}");
            return quality;
        default:
            return null;
        }
    }

    /// <summary>
    /// Connects to the HB sensor, downloads its recording and sends it to the gateway upload
    /// server at the URL, printing what the agents report; a failed step ends the run.
    /// </summary>
    static int HbSensor(string uploadUrl)
    {
        // The upload code reads its servers when it first runs.
        EldeLio.Http.LibSettings.GatewayUploadServers = new[] { uploadUrl.TrimEnd('/') };
        IBTCentralInterface ble = BTFactory.GetBtCentralInterface();
        EventHandler<FeedbackEventArgs> print = (s, e) => Console.WriteLine(e.Message);

        // Each step turns an agent's completion event into a task; TrySetResult keeps a repeated
        // event from throwing, and the first result wins.
        var connected = new TaskCompletionSource<HbConnectAgent.ConnectEventArgs>();
        var connector = new HbConnectAgent(ble);
        connector.Feedback += print;
        connector.Completed += (s, e) => connected.TrySetResult(e);
        connector.Connect(new BNDevice { Name = "HB-Sensor-7", Address = HbSensorAddress });
        // Task.Result blocks this thread until the connect agent's Completed has fired.
        if (!connected.Task.Result.Success)
        {
            Console.WriteLine("Failed to connect to HB-Sensor-7");
            return 1;
        }
        // The device reported by the connect agent is kept, because its version string is sent
        // with the upload below.
        BNDevice sensor = connected.Task.Result.Device;

        var downloaded = new TaskCompletionSource<HbDownloadAgent.DownloadFinishedEventArgs>();
        var downloader = new HbDownloadAgent(ble);
        downloader.Feedback += print;
        downloader.DownloadProgress += (s, e) => Console.WriteLine($"Downloaded {e.Progress:P0}");
        downloader.DownloadFinished += (s, e) => downloaded.TrySetResult(e);
        downloader.DownloadDevice(14, false);
        var download = downloaded.Task.Result;
        if (!download.Success)
        {
            Console.WriteLine("Download failed");
            return 1;
        }
        // A null Bytes array prints as 0 bytes rather than throwing.
        Console.WriteLine($"Tag ID {download.TagId:X12}: {download.Bytes?.Length ?? 0} bytes");

        var sent = new TaskCompletionSource<SensorDataUploadAgent.SendFinishedEventArgs>();
        var uploader = new SensorDataUploadAgent();
        uploader.Feedback += print;
        uploader.SendFinished += (s, e) => sent.TrySetResult(e);
        // TagId is cast to long for the upload call, which also gets the firmware version with its
        // build number, in the form major.minor.build.
        uploader.SendCollectedData(download.Bytes, (long)download.TagId, sensor.GetVersionString(true), true);
        var reply = sent.Task.Result.Response;
        // The server reply is printed only when there is one and its status is known; success is
        // judged by the agent's Success flag, not by this reply.
        if (reply != null && reply.Status != EldeLio.Gateways.GatewayUploadResponse.StatusUnk)
            Console.WriteLine($"Server reply: Err={reply.Status}, session id {reply.Sid}");
        Console.WriteLine(sent.Task.Result.Success ? "Uploaded" : "Upload failed");
        return sent.Task.Result.Success ? 0 : 1;
    }

    static int Main(string[] args)
    {
        var screen = new ConsoleScreen(Console.Out);
        // Forms, the dialog library and the simulated Bluetooth are set up inside the screen's
        // Invoke before Open builds any page; the lambda's result reports whether a page was
        // loaded.
        bool opened = screen.Invoke(() =>
        {
            var activity = new Android.App.Activity();
            Forms.Init(activity, null);
            Acr.UserDialogs.UserDialogs.Init(activity);
            Ble.SimulatedBle.Setup();
            // With no arguments, Open gets an empty name and returns null.
            Page page = Open(args.Length > 0 ? args[0] : "");
            if (page != null)
                screen.Load(new Application { MainPage = new NavigationPage(page) });
            return page != null;
        });
        // Checked after the Invoke block, so the setup done there has run before HbSensor asks
        // BTFactory for the central interface; hbsensor needs exactly one URL argument.
        if (args.Length == 2 && args[0] == "hbsensor")
            return HbSensor(args[1]);
        // Reached for an unknown name, for no name, or for hbsensor without exactly one URL.
        if (!opened)
        {
            Console.WriteLine("Usage: BelneZaPages checklist|dhcp|hires|webview|probe|smartprobe|quality|wifi|hbsensor <upload-server-url>");
            return 1;
        }
        // Only a loaded page gets here; the screen is handed standard input.
        screen.Run(Console.In);
        return 0;
    }
}
