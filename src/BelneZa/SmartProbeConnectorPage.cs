/*
 * Scans in repeated windows until a device whose name has the smart or TA probe prefix appears,
 * then hands it to HbConnectAgent and reports that agent's result. Run subscribes to the three
 * scan events and starts the first window; each window end restarts scanning until MaxScans
 * windows have passed. StopScanning unsubscribes all three handlers before it stops the scan, and
 * Finish pops the page and raises Completed on the main thread.
 */
using System;
using EldeLio.Utils;
using Xamarin.Forms;

namespace BelneZa
{
    /// <summary>
    /// Finds a Smart or TA probe by scanning, connects to it through HbConnectAgent, pops itself
    /// and raises Completed.
    /// </summary>
    public class SmartProbeConnectorPage : ContentPage
    {
        public class HbConnectorEventArgs : EventArgs
        {
            public bool Success { get; private set; }

            public HbConnectorEventArgs(bool success)
            {
                Success = success;
            }
        }

        /// <summary>
        /// An empty handler is attached so Finish can raise Completed without a null check.
        /// </summary>
        public event EventHandler<HbConnectorEventArgs> Completed = (a, b) => { };

        /// <summary>
        /// Scan windows to wait for a probe before giving up.
        /// </summary>
        private const int MaxScans = 5;

        private readonly IBTCentralInterface m_ble;
        private readonly Label m_statusLabel;
        private int m_scans;
        /// <summary>
        /// Set by the first matching discovery; later discoveries and window ends that arrive
        /// before the handlers are removed are then ignored.
        /// </summary>
        private bool m_found;

        public SmartProbeConnectorPage(IBTCentralInterface ble)
        {
            m_ble = ble;
            Title = Xlt.M("PROBE_CONNECTING", "Connecting probe");
            m_statusLabel = new Label { FontSize = Uis.NormalFontSize, HorizontalOptions = LayoutOptions.Center };
            Content = new StackLayout
            {
                Padding = new Thickness(8),
                Children = { new ActivityIndicator { IsRunning = true }, m_statusLabel }
            };
        }

        public void Run()
        {
            // Without a central interface the page finishes at once with failure.
            if (m_ble == null)
            {
                Finish(false);
                return;
            }
            ShowStatus(Xlt.M("PROBE_SEARCHING", "Searching for the probe..."));
            m_ble.DeviceDiscovered += OnDeviceDiscovered;
            m_ble.ScanComplete += OnScanComplete;
            m_ble.ScanFailed += OnScanFailed;
            m_ble.BeginScanningForDevices();
        }

        private void OnDeviceDiscovered(object sender, DeviceDiscoveredEventArgs e)
        {
            string name = e.Device.Name ?? string.Empty;
            // A device with no name is treated as an empty name and never matches either prefix.
            if (m_found || !(name.StartsWith(BleDevFtSmartProbe.NamePrefix) || name.StartsWith(BleDevTAProbe.NamePrefix)))
                return;
            m_found = true;
            StopScanning();
            ShowStatus(string.Format(Xlt.M("PROBE_CONNECTING_TO", "Connecting to {0}..."), name));
            var agent = new HbConnectAgent(m_ble);
            agent.Completed += (s, args) => Finish(args.Success);
            agent.Connect(e.Device);
        }

        private void OnScanComplete(object sender, EventArgs e)
        {
            if (m_found)
                return;
            // Counts finished windows: with MaxScans at 5, the first four window ends start a new
            // scan and the fifth (m_scans reaches 5) stops with failure, so at most five windows
            // run.
            if (++m_scans < MaxScans)
                m_ble.BeginScanningForDevices();
            else
            {
                StopScanning();
                Finish(false);
            }
        }

        /// <summary>
        /// A scan that cannot run (Bluetooth off) ends the page as its last empty scan does.
        /// </summary>
        private void OnScanFailed(object sender, EldeLio.Events.GenericEventArgs<string> e)
        {
            StopScanning();
            Finish(false);
        }

        private void StopScanning()
        {
            m_ble.DeviceDiscovered -= OnDeviceDiscovered;
            m_ble.ScanComplete -= OnScanComplete;
            m_ble.ScanFailed -= OnScanFailed;
            m_ble.StopScanningForDevices();
        }

        private void Finish(bool success)
        {
            // Events may come on any thread, so the pop and the event both run on the main thread;
            // Completed is raised only after the pop has finished.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopAsync();
                Completed(this, new HbConnectorEventArgs(success));
            });
        }

        private void ShowStatus(string text)
        {
            // Marshalled to the main thread because scan callbacks may not run on it.
            Device.BeginInvokeOnMainThread(() => m_statusLabel.Text = text);
        }
    }
}
