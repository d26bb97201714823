using System;
using System.Collections.Generic;
using BelneZa;
using EldeLio.HbUtils;
using EldeLio.TempProbe;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

// Opens one of BelneZa's pages on the console screen, as a calling program would.
// Usage: BelneZaPages checklist|dhcp|hires|webview|probe|smartprobe|quality|wifi
static class Program
{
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

    static int Main(string[] args)
    {
        var screen = new ConsoleScreen(Console.Out);
        bool opened = screen.Invoke(() =>
        {
            var activity = new Android.App.Activity();
            Forms.Init(activity, null);
            Acr.UserDialogs.UserDialogs.Init(activity);
            Ble.SimulatedBle.Setup();
            Page page = Open(args.Length > 0 ? args[0] : "");
            if (page != null)
                screen.Load(new Application { MainPage = new NavigationPage(page) });
            return page != null;
        });
        if (!opened)
        {
            Console.WriteLine("Usage: BelneZaPages checklist|dhcp|hires|webview|probe|smartprobe|quality|wifi");
            return 1;
        }
        screen.Run(Console.In);
        return 0;
    }
}
