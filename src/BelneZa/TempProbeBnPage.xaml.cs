/*
 * Drives a page that reads a temperature either from a connectable smart probe or from advertising
 * probes found by repeated BLE scans, then returns the value to the caller through the Complete
 * event. In connectable mode a connector page is pushed, the device is subscribed, and each
 * BTResponse packet is parsed by device class. In scan mode every ScanComplete restarts scanning
 * while m_canScan is set, and each discovered "bnp" device is collected and may become the active
 * probe. Both paths feed ApplyTemperature, which updates the shared reading fields and refreshes
 * the labels on the main thread. Accept, Empty or manual entry end in TriggerFinishedEvent, which
 * unhooks BLE handlers, stops scanning, pops the page and raises Complete.
 */
using EldeLio;
using EldeLio.Models.RptObjects;
using EldeLio.TempProbe;
using EldeLio.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelneZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TempProbeBnPage: ContentPage
    {
        /// <summary>
        /// Raised once per finish, after the page is popped; the empty delegate lets it be invoked
        /// without a null check even when nobody subscribed.
        /// </summary>
        public event EventHandler<TempProbeResultEventArgs> Complete = delegate { };
        private readonly IBTCentralInterface m_ble = BTFactory.GetBtCentralInterface();
        /// <summary>
        /// Limits the automatic smart-probe connect to the first appearance; returning from the
        /// pushed connector page fires OnAppearing again, and without this flag it would push
        /// another connector.
        /// </summary>
        private bool m_firstAppearing = true;
        /// <summary>
        /// Current reading in Celsius; -999 is the value used before any reading and after a probe
        /// switch, and ShowTemperatureInfo shows "--" when TemperatureUtils.IsTempValid rejects it.
        /// </summary>
        private float m_tempCelsius;
        private SPSampleTemperature.ESampleSourceType m_sampleSourceType;
        /// <summary>
        /// Address of the probe whose readings are shown; 0 means no probe chosen, so the next
        /// discovered device is adopted and ShowProbeInfo shows the demo hint or "--".
        /// </summary>
        private long m_activeProbe;
        private int m_activeProbeBattery;
        private readonly TempProbeParameters m_parameters;
        private readonly bool m_isConnectableProbe;
        /// <summary>
        /// Gate for the scan loop: BleScanCompleteHandler restarts scanning only while this is
        /// true, so clearing it in TriggerFinishedEvent ends the loop.
        /// </summary>
        private bool m_canScan;
        /// <summary>
        /// Counts completed scans and prefixes every status message, e.g. "[3] Ready".
        /// </summary>
        private int m_cycle;
        /// <summary>
        /// Unique addresses in discovery order; SelectNextProbe cycles through them by index.
        /// </summary>
        private readonly List<long> m_discoveredProbes = new List<long>();
        private TempProbeResultEventArgs.EProbeResult m_accepted = TempProbeResultEventArgs.EProbeResult.Cancelled;
        private TemperatureUtils.EThermalState m_lastSignaledState;
        private DateTime m_lastSignaledTimestamp;
        /// <summary>
        /// Set again on each appearance and on a probe switch so the next TAProbe reading also
        /// reads the battery characteristic once.
        /// </summary>
        private bool m_firstTemperature;
        private const int MaxNoTempCycles = 5;
        /// <summary>
        /// Incremented on each timer tick (connectable mode) or each finished scan (scan mode) and
        /// reset by every applied reading; once it passes MaxNoTempCycles the spinner shows.
        /// </summary>
        private int m_cyclesWithNoDiscoveredProbes;
        private bool m_isFormActive;
        /// <summary>
        /// Guards against stacking a second one-second timer when the page reappears before the
        /// running timer has seen m_isFormActive turn false.
        /// </summary>
        private bool m_isTimerRunning;

        public TempProbeBnPage(TempProbeParameters parameters)
        {
            InitializeComponent();
            // A null argument falls back to default parameters, so all later code can dereference
            // m_parameters without checks.
            m_parameters = parameters ?? new TempProbeParameters();
            // Only SmartKType probes use the connect-and-subscribe path; every other type is read
            // from scan advertisements.
            m_isConnectableProbe = m_parameters.ProbeType == ETempProbeType.SmartKType;
            ShowProductInfo();
            AcceptTemperatureButton.IsEnabled = false;
            EmptyMesurementButton.IsVisible = m_parameters.ShowEmptyButton;
            ManualInputImage.IsVisible = m_parameters.AllowManualInput;
            m_tempCelsius = -999;
            m_sampleSourceType = SPSampleTemperature.ESampleSourceType.ProbeBLE;
            m_discoveredProbes.Clear();
            m_activeProbe = m_parameters.LastUsedProbe;
            m_firstTemperature = true;
            AcceptTemperatureButton.Clicked += AcceptButtonClicked;
            ToggleUnitOption.Clicked += ToggleTempUnitsOptionClicked;
            ProbeButton.Clicked += SelectNextProbeClicked;
            TapGestureRecognizer manualTempInputGestureRecognizer = new TapGestureRecognizer();
            manualTempInputGestureRecognizer.NumberOfTapsRequired = 1;
            // A single tap on the pencil image opens manual entry, which accepts the typed value
            // at once.
            manualTempInputGestureRecognizer.Tapped += (s, e) => { ManualTemperatureClicked(); };
            ManualInputImage.GestureRecognizers.Add(manualTempInputGestureRecognizer);
            TapGestureRecognizer generateRandomTempGestureRecognizer = new TapGestureRecognizer();
            generateRandomTempGestureRecognizer.NumberOfTapsRequired = 1;
            // Tapping the temperature itself produces a random reading, but
            // GenerateRandomTemperature returns early unless DemoMode is on.
            generateRandomTempGestureRecognizer.Tapped += (s, e) => { GenerateRandomTemperature(); };
            TemperatureLabel.GestureRecognizers.Add(generateRandomTempGestureRecognizer);
            m_canScan = false;
            m_cycle = 0;
            m_cyclesWithNoDiscoveredProbes = 0;
            m_lastSignaledState = TemperatureUtils.EThermalState.NA;
            // Backdating the last signal by an hour makes the first SignalTempStateOnProbe call
            // pass the three-second throttle.
            m_lastSignaledTimestamp = DateTime.Now.AddHours(-1);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            m_isFormActive = true;
            TranslateUi();
            TemperatureStateLabel.IsVisible = m_parameters.ShowPassFail;
            // Handlers are attached here and removed in OnDisappearing, so they are live only
            // while the page is visible.
            WireupBleHandlers();
            ResizeUi();
            ShowSettings();
            ShowTemperatureInfo();
            ShowProbeInfo();
            UpdateProbeButtonLabel();
            m_canScan = true;
            m_firstTemperature = true;
            // Connectable probes are polled by the timer for spinner state only; readings arrive
            // as BTResponse events, whereas scan mode starts the discovery loop.
            if (m_isConnectableProbe)
            {
                if (!m_isTimerRunning)
                {
                    m_isTimerRunning = true;
                    Device.StartTimer(TimeSpan.FromSeconds(1), TimerCallback);
                }
                if (m_firstAppearing && !IsSmartProbeConnected())
                {
                    // Skipped when a FtSmartProbe or TAProbe link already exists, so an open
                    // connection is reused.
                    ConnectToSmartProbe();
                }
            }
            else
            {
                m_ble?.BeginScanningForDevices();
            }
            if (m_ble == null)
                ShowStatus(Xlt.M("MSG_NO_BLE", "Bluetooth is not available"));
            m_firstAppearing = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            m_isFormActive = false;
            // Sends NA with active false to a connected TAProbe so its indicator is reset when the
            // page is left.
            SignalTempStateOnProbe(false, TemperatureUtils.EThermalState.NA);
            RemoveBleHandlers();
        }

        /// <summary>
        /// Device.StartTimer repeats while the callback returns true; returning m_isFormActive lets
        /// the timer stop at the first tick after the page disappears.
        /// </summary>
        private bool TimerCallback()
        {
            m_cyclesWithNoDiscoveredProbes++;
            UpdateProbeActivitySpinner();
            m_isTimerRunning = m_isFormActive;
            return m_isTimerRunning;
        }

        private void WireupBleHandlers()
        {
            if (m_ble != null)
            {
                // Detaching first keeps a repeated appearance from subscribing the same handler
                // twice, which would apply each event twice.
                RemoveBleHandlers();
                m_ble.Feedback += BleFeedbackHandler;
                if (m_isConnectableProbe)
                {
                    m_ble.BTResponse += BleOnBTResponse;
                }
                else
                {
                    // Sets the discovery window used by each scan; ScanComplete then restarts
                    // scanning to form a continuous loop.
                    m_ble.DiscoveryTimeoutMSecs = 1100;
                    m_ble.DeviceDiscovered += BleDeviceDiscoveredHandler;
                    m_ble.ScanComplete += BleScanCompleteHandler;
                    m_ble.ScanFailed += BleScanFailed;
                }
            }
        }

        private void RemoveBleHandlers()
        {
            if (m_ble != null)
            {
                m_ble.Feedback -= BleFeedbackHandler;
                if (m_isConnectableProbe)
                {
                    m_ble.BTResponse -= BleOnBTResponse;
                }
                else
                {
                    m_ble.Feedback -= BleFeedbackHandler;
                    m_ble.DeviceDiscovered -= BleDeviceDiscoveredHandler;
                    m_ble.ScanComplete -= BleScanCompleteHandler;
                    m_ble.ScanFailed -= BleScanFailed;
                }
            }
        }

        /// <summary>
        /// Parses each notification by the connected device class; unknown classes and failed
        /// parses are ignored. Every class passes a fixed address to ApplyTemperature, so the
        /// result still identifies which device type produced it.
        /// </summary>
        private void BleOnBTResponse(object sender, BTResponseEventArgs e)
        {
            switch (m_ble.GetConnectedDeviceClass())
            {
                case EBleDevClass.FtSmartProbe:
                    BleDevFtSmartProbe.TempDataResponse tempDataResponse = BleDevFtSmartProbe.ParseTempDataResponse(e.Bytes);
                    if (tempDataResponse.Success)
                    {
                        ApplyTemperature(tempDataResponse.Temperature, tempDataResponse.Battery, 0xFF0101FF0101L, SPSampleTemperature.ESampleSourceType.ProbeBLE);
                        // A press on the probe button accepts the value straight away; for
                        // FtSmartProbe ApplyTemperature runs without awaiting, so m_tempCelsius is
                        // already updated when the accept reads it.
                        if (tempDataResponse.ButtonState > 0)
                            AcceptButtonClicked(null, null);
                    }
                    break;

                case EBleDevClass.MsIrTempGun:
                    BleDevMsIrTempGun.TempDataResponse msDataResponse = BleDevMsIrTempGun.ParseTempDataResponse(e.Bytes);
                    if (msDataResponse.Success)
                    {
                        // These devices report no battery here; passing 0 keeps any earlier
                        // battery value because ApplyTemperature stores only positive values.
                        ApplyTemperature(msDataResponse.Temperature, 0, 0xFF0101FF0102L, SPSampleTemperature.ESampleSourceType.ProbeBLE);
                    }
                    break;

                case EBleDevClass.TAProbe:
                    BleDevTAProbe.TempDataResponse taDataResponse = BleDevTAProbe.ParseTempDataResponse(e.Bytes);
                    if (taDataResponse.Success)
                    {
                        ApplyTemperature(taDataResponse.Temperature, 0, 0xFF0101FF0103L, SPSampleTemperature.ESampleSourceType.ProbeBLE);
                    }
                    break;
            }
        }

        private void BleFeedbackHandler(object sender, EldeLio.Events.FeedbackEventArgs e)
        {
            ShowStatus(e.Message);
        }

        /// <summary>
        /// Only names starting with "bnp", in any case, count as probes; any other device name is
        /// just shown as status text.
        /// </summary>
        private void BleDeviceDiscoveredHandler(object sender, DeviceDiscoveredEventArgs e)
        {
            if (e.Device.Name.StartsWith("bnp", StringComparison.InvariantCultureIgnoreCase))
            {
                if (ActivityIndicator.IsVisible)
                    UpdateProbeActivitySpinner();
                // With no probe chosen, the first probe seen becomes active, and the following
                // check then applies its reading in the same event.
                if (m_activeProbe == 0)
                    ActivateProbe(e.Device.Address);
                if (m_activeProbe == e.Device.Address)
                {
                    ApplyTemperature(e.Device.Temperature, e.Device.Battery, e.Device.Address, SPSampleTemperature.ESampleSourceType.ProbeBLE);
                }
                // Each address is recorded once; the button count and probe label refresh only
                // when a new probe appears.
                if (!m_discoveredProbes.Contains(e.Device.Address))
                {
                    m_discoveredProbes.Add(e.Device.Address);
                    UpdateProbeButtonLabel();
                    ShowProbeInfo();
                }
            }
            else
            {
                ShowStatus(e.Device.Name);
            }
        }

        /// <summary>
        /// Stores a reading from any source and refreshes the UI; async void, so callers do not
        /// wait for the battery read. Resetting the no-reading counter hides the spinner on the
        /// next refresh.
        /// </summary>
        private async void ApplyTemperature(float tempCelsius, int battery, long deviceAddress, SPSampleTemperature.ESampleSourceType source)
        {
            m_cyclesWithNoDiscoveredProbes = 0;
            if (m_firstTemperature)
            {
                // On the first TAProbe reading the battery is read from its characteristic and the
                // first byte replaces the passed value; an empty or null reply keeps the original.
                if (m_ble?.GetConnectedDeviceClass() == EBleDevClass.TAProbe)
                {
                    var response = await m_ble.ReadCharacteristic(m_ble.TAProbe.ChrBattery);
                    if (response != null && response.Length > 0)
                        battery = response[0];
                }
                m_firstTemperature = false;
            }
            // Probe readings are rounded to one decimal, e.g. 4.26 becomes 4.3.
            m_tempCelsius = (float)NumUtils.RoundDouble(tempCelsius, 1);
            m_sampleSourceType = source;
            m_activeProbe = deviceAddress;
            if (battery > 0)
                m_activeProbeBattery = battery;
            // Accept stays disabled until the first reading arrives; the change runs on the main
            // thread because BLE events may arrive on other threads.
            Device.BeginInvokeOnMainThread(() =>
            {
                AcceptTemperatureButton.IsEnabled = true;
            });
            ShowTemperatureInfo();
            ShowProbeInfo();
        }

        private void BleScanCompleteHandler(object sender, EventArgs e)
        {
            // After the page has finished, a late ScanComplete neither counts a cycle nor starts
            // another scan.
            if (m_canScan)
            {
                m_cycle++;
                m_cyclesWithNoDiscoveredProbes++;
                UpdateProbeActivitySpinner();
                m_ble?.BeginScanningForDevices();
            }
        }

        private void BleScanFailed(object sender, EldeLio.Events.GenericEventArgs<string> e)
        {
            ShowStatus(e.EventData);
        }

        private bool IsSmartProbeConnected()
        {
            // Counts as connected only for the two device classes that SubscribeToSmartProbe can
            // subscribe.
            return m_ble?.GetConnectedDeviceClass() == EBleDevClass.FtSmartProbe || m_ble?.GetConnectedDeviceClass() == EBleDevClass.TAProbe;
        }

        private void ConnectToSmartProbe()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Any existing link is dropped before the connector page runs, so a "Reconnect"
                // starts from a clean state.
                m_ble?.Disconnect();
                SmartProbeConnectorPage connectorPage = new SmartProbeConnectorPage(m_ble);
                Navigation.PushAsync(connectorPage);
                // The handler is attached before Run is called so that a quick result is not
                // missed. On success, keep-alive is sent first and then notifications are
                // subscribed; a failed subscription disconnects again.
                connectorPage.Completed += 
                    (object o, SmartProbeConnectorPage.HbConnectorEventArgs args) => 
                    {
                        if (args.Success)
                        {
                            KeepProbeAlive();
                            bool subscribed = SubscribeToSmartProbe(true);
                            if (subscribed)
                                ShowStatus("Connected and reading");
                            else
                            {
                                ShowStatus("Failed to subscribe");
                                m_ble?.Disconnect();
                            }
                        }
                        else
                        {
                            ShowStatus("Failed to connect");
                        }
                    };
                connectorPage.Run();
            });
        }

        private void KeepProbeAlive()
        {
            if (m_ble?.GetConnectedDeviceClass() == EBleDevClass.TAProbe)
            {
                m_ble.TAProbe.KeepAlive();
            }
        }

        /// <summary>
        /// Sends the pass/fail state to a TAProbe only when the state changed or more than three
        /// seconds passed, since ShowTemperatureInfo calls this on every refresh. After 500 ms a
        /// background task clears the signal again, so the probe flashes briefly.
        /// </summary>
        private void SignalTempStateOnProbe(bool active, TemperatureUtils.EThermalState state)
        {
            if (m_ble?.GetConnectedDeviceClass() == EBleDevClass.TAProbe)
            {
                TimeSpan sinceLastSignaled = DateTime.Now - m_lastSignaledTimestamp;
                if (m_lastSignaledState != state || sinceLastSignaled.TotalSeconds > 3.0)
                {
                    m_ble.TAProbe.SignalState(active, state);
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(500);
                        m_ble.TAProbe.SignalState(false, TemperatureUtils.EThermalState.NA);
                    });
                    m_lastSignaledState = state;
                    m_lastSignaledTimestamp = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Subscribes the connected device class to notifications and returns whether it succeeded;
        /// false when nothing suitable is connected, with the outcome shown as status when verbose.
        /// </summary>
        private bool SubscribeToSmartProbe(bool verbose = true)
        {
            bool success = false;
            if (IsSmartProbeConnected())
            {
                switch (m_ble.GetConnectedDeviceClass())
                {
                    case EBleDevClass.FtSmartProbe:
                        success = m_ble.FtSmartProbe.Subscribe();
                        break;

                    case EBleDevClass.TAProbe:
                        success = m_ble.TAProbe.Subscribe();
                        break;
                }
                if (verbose)
                    ShowStatus(string.Format("Probe response subscription: {0}", success));
            }
            else if (verbose)
            {
                ShowStatus("Probe not connected");
            }
            return success;
        }

        private void TranslateUi()
        {
            Title = Xlt.M("PROBE_TITLE", "Temperature");
            AcceptTemperatureButton.Text = Xlt.M("WORD_ACCEPT", "Accept");
            StatusLabel.Text = Xlt.M("WORD_READY", "Ready");
            EmptyMesurementButton.Text = Xlt.M("PROBE_EMPTY", "Empty");
            ProbeButton.Text = Xlt.M("PROBE_SELPROBE", "Probe");
            UIUtils.Buttonize(EmptyMesurementButton, 2, 2);
            UIUtils.Buttonize(ProbeButton, 2, 2);
            UIUtils.Buttonize(AcceptTemperatureButton, 2, 2);
        }

        /// <summary>
        /// Scales fonts and images by Uis.Scale, e.g. the product image is 48 units square at scale
        /// 1.0, and uses one height measured from "Ag" for all three buttons so they line up.
        /// </summary>
        private void ResizeUi()
        {
            ProductNameLabel.FontSize = Uis.NormalFontSize;
            ExpectedTempLabel.FontSize = Uis.NormalFontSize;
            TemperatureLabel.FontSize = (int)(72 * Uis.Scale);
            TemperatureStateLabel.FontSize = Uis.NormalFontSize;
            ProbeInfoLabel.FontSize = Uis.NormalFontSize;
            StatusLabel.FontSize = Uis.MicroFontSize;
            ProductImage.WidthRequest = 32 * 1.5 * Uis.Scale;
            ProductImage.HeightRequest = 32 * 1.5 * Uis.Scale;
            ManualInputImage.WidthRequest = 32 * 1.0 * Uis.Scale;
            ManualInputImage.HeightRequest = 32 * 1.0 * Uis.Scale;
            EmptyMesurementButton.FontSize = Uis.NormalFontSize;
            AcceptTemperatureButton.FontSize = Uis.NormalFontSize;
            ProbeButton.FontSize = Uis.NormalFontSize;
            double btnH = Uis.GetButtonHeight("Ag", ProbeButton.FontSize);
            EmptyMesurementButton.HeightRequest = btnH;
            AcceptTemperatureButton.HeightRequest = btnH;
            ProbeButton.HeightRequest = btnH;
            ResizeProbeButton();
            ForceLayout();
        }

        private void ResizeProbeButton()
        {
            // The "__" suffix adds padding to the measured text width; this is recomputed whenever
            // the button text changes.
            double buttonW = Uis.GetButtonWidth(ProbeButton.Text + "__", ProbeButton.FontSize);
            ProbeButton.WidthRequest = buttonW;
        }

        private void ShowSettings()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ToggleUnitOption.Text = TemperatureUtils.GetUnitsLabel(m_parameters.ViewCelsius);
                ExpectedTempLabel.Text = BuildTempRangeLabel();
            });
        }

        /// <summary>
        /// Picks colour and pass/fail text from the min/max limits, or shows "--" with the unit
        /// when no valid reading exists. The same state is then signalled to a connected TAProbe.
        /// </summary>
        private void ShowTemperatureInfo()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!TemperatureUtils.IsTempValid(m_tempCelsius))
                {
                    TemperatureLabel.Text = "-- " + TemperatureUtils.GetUnitsLabel(m_parameters.ViewCelsius);
                    TemperatureStateLabel.Text = "";
                }
                else
                {
                    m_parameters.CalcMinMaxTempCelsius(m_parameters.ViewCelsius, out float? minValue, out float? maxValue);
                    TemperatureUtils.EThermalState thermalState = TemperatureUtils.CheckTemperaturePass(m_tempCelsius, minValue, maxValue);
                    Color tempColor;
                    string stateLabelText;
                    switch (thermalState)
                    {
                        case TemperatureUtils.EThermalState.OK:
                            tempColor = m_parameters.ColorTempOk;
                            stateLabelText = Xlt.M("PROBE_TEMP_PASS", "Pass");
                            break;

                        case TemperatureUtils.EThermalState.TooHot:
                            tempColor = m_parameters.ColorTempTooHot;
                            stateLabelText = Xlt.M("PROBE_TEMP_HOT", "Too hot!");
                            break;

                        case TemperatureUtils.EThermalState.TooCold:
                            tempColor = m_parameters.ColorTempTooCold;
                            stateLabelText = Xlt.M("PROBE_TEMP_COLD", "Too cold!");
                            break;

                        default:
                            tempColor = m_parameters.ColorTempUnknown;
                            stateLabelText = string.Empty;
                            break;
                    }
                    TemperatureLabel.Text = CommonXltTexts.GetTemperatureLabel(m_tempCelsius, m_parameters.ViewCelsius);
                    TemperatureLabel.TextColor = tempColor;
                    TemperatureStateLabel.Text = stateLabelText;
                    TemperatureStateLabel.TextColor = tempColor;
                    SignalTempStateOnProbe(true, thermalState);
                }
            });
        }

        private void ShowProductInfo()
        {
            if (m_parameters.ProductImageBytes != null)
            {
                // Bytes take precedence over the image source string; the factory builds a fresh
                // stream on each call, so the image can be loaded more than once.
                ProductImage.Source = ImageSource.FromStream(() => { return new MemoryStream(m_parameters.ProductImageBytes); });
                ProductImage.IsVisible = true;
            }
            else if (!string.IsNullOrWhiteSpace(m_parameters.ProductImageSource))
            {
                ProductImage.Source = m_parameters.ProductImageSource;
                ProductImage.IsVisible = true;
            }
            else
            {
                ProductImage.IsVisible = false;
                this.InvalidateMeasure();
            }
            ProductNameLabel.Text = m_parameters.ProductName;
            CalibrationLabel.Text = m_parameters.CalibrationText;
            CalibrationLabel.IsVisible = !string.IsNullOrEmpty(m_parameters.CalibrationText);
        }

        /// <summary>
        /// In connectable mode the label changes only when battery is shown; in scan mode it shows
        /// the address plus battery. Battery values above 100 are clamped, e.g. 120 shows as 100%.
        /// </summary>
        private void ShowProbeInfo()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (m_isConnectableProbe)
                {
                    if (m_parameters.ShowBattery && m_activeProbeBattery > 0)
                        ProbeInfoLabel.Text = string.Format(" {0}: {1}%", Xlt.M("WORD_BATTERY", "Battery"), (m_activeProbeBattery > 100) ? 100 : m_activeProbeBattery);
                }
                else
                {
                    if (m_activeProbe == 0)
                    {
                        if (m_parameters.DemoMode)
                            ProbeInfoLabel.Text = Xlt.M("PROBE_DEMO_TAP", "Demo, tap temperature");
                        else
                            ProbeInfoLabel.Text = "--";
                    }
                    else
                    {
                        ProbeInfoLabel.Text = AddressUtils.LongToHex(m_activeProbe, AddressUtils.HexAddressSyntax.Smart);
                        if (m_parameters.ShowBattery && m_activeProbeBattery > 0)
                            ProbeInfoLabel.Text += " (" + Xlt.M("WORD_BATTERY", "battery") + ": " + ((m_activeProbeBattery > 100) ? 100 : m_activeProbeBattery) + "%)";
                    }
                }
            });
        }

        private string BuildTempRangeLabel()
        {
            m_parameters.CalcMinMaxTempCelsius(m_parameters.ViewCelsius, out float? minValue, out float? maxValue);
            return Xlt.M("PROBE_EXPECTED", "Expected:")
                + " "
                + TemperatureUtils.GetTemperatureRangeLabel(
                    minValue,
                    maxValue,
                    m_parameters.ViewCelsius,
                    Xlt.M("PROBE_TEMP_RANGE", "to"),
                    Xlt.M("PROBE_TEMP_ANY", "any temperature"));
        }

        /// <summary>
        /// Connectable mode always shows "Reconnect"; scan mode shows the count, e.g. "Probe (3)",
        /// and enables the button once any probe was found.
        /// </summary>
        private void UpdateProbeButtonLabel()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (m_isConnectableProbe)
                    ProbeButton.Text = "Reconnect";
                else if (m_discoveredProbes.Count > 0)
                {
                    ProbeButton.Text = string.Format(Xlt.M("PROBE_WITH_COUNT", "Probe ({0})"), m_discoveredProbes.Count);
                    ProbeButton.IsEnabled = true;
                }
                else
                {

                    ProbeButton.Text = Xlt.M("PROBE_SELPROBE", "Probe");
                }
                UIUtils.Buttonize(ProbeButton, 2, 2);
                ResizeProbeButton();
            });
        }

        /// <summary>
        /// The spinner appears only after more than MaxNoTempCycles cycles without a reading, i.e.
        /// from the sixth. In connectable mode the Reconnect button is enabled only then, so
        /// reconnecting is offered only once readings stop.
        /// </summary>
        private void UpdateProbeActivitySpinner()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (m_cyclesWithNoDiscoveredProbes > MaxNoTempCycles)
                {
                    ActivityIndicator.Color = GetSpinnerColor(m_cyclesWithNoDiscoveredProbes - MaxNoTempCycles);
                    ActivityIndicator.IsRunning = true;
                    ActivityIndicator.IsVisible = true;
                }
                else
                {
                    ActivityIndicator.IsRunning = false;
                    ActivityIndicator.IsVisible = false;
                }
            });
            if (m_isConnectableProbe)
                ProbeButton.IsEnabled = m_cyclesWithNoDiscoveredProbes > MaxNoTempCycles;
        }

        private Color GetSpinnerColor(int noProbeCycles)
        {
            Color color = Color.Black;
            return color;
        }

        /// <summary>
        /// Typed values are in the displayed unit and converted to Celsius when Fahrenheit is
        /// shown. Unparsable text becomes -999 and goes through the same validity check as any
        /// reading. Valid input is rounded to two decimals, marked Manual, detaches the probe and
        /// is accepted immediately.
        /// </summary>
        private async void ManualTemperatureClicked()
        {
            string title = m_parameters.ProductName;
            string input = await UIUtils.InputText(BuildTempRangeLabel(), title, "", UIUtils.EInputKbdType.Phone);
            if (!string.IsNullOrWhiteSpace(input))
            {
                float inputTemp = StrUtils.CvtStrToFloat(input, -999f);
                if (TemperatureUtils.IsTempValid(inputTemp))
                {
                    if (!m_parameters.ViewCelsius)
                        inputTemp = TemperatureUtils.ToCelsius(inputTemp);
                    m_tempCelsius = NumUtils.RoundFloat(inputTemp, 2);
                    m_sampleSourceType = SPSampleTemperature.ESampleSourceType.Manual;
                    m_activeProbe = 0;
                    ShowTemperatureInfo();
                    ShowProbeInfo();
                    AcceptButtonClicked(null, null);
                }
                else
                {
                    UIUtils.ShowError(string.Format(Xlt.M("ERR_TEMP_BAD_NUMBER", "Invalid number: [{0}]"), input), 2000);
                }
            }
        }

        /// <summary>
        /// Only the display unit flips; m_tempCelsius stays in Celsius and both labels are rebuilt.
        /// </summary>
        private void ToggleTempUnitsOptionClicked(object sender, EventArgs e)
        {
            m_parameters.ViewCelsius = !m_parameters.ViewCelsius;
            ShowSettings();
            ShowTemperatureInfo();
        }

        /// <summary>
        /// Clearing m_canScan and the handlers first keeps late BLE events from changing the
        /// reading after the result is built. The pop and the Complete event run together on the
        /// main thread, carrying the current reading, source, probe and battery.
        /// </summary>
        private void TriggerFinishedEvent()
        {
            RemoveBleHandlers();
            m_canScan = false;
            if (!m_isConnectableProbe)
                m_ble?.StopScanningForDevices();
            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PopAsync();
                Complete(this, new TempProbeResultEventArgs(m_accepted, m_tempCelsius, m_sampleSourceType, m_activeProbe, m_activeProbeBattery, m_parameters.ViewCelsius));
            });
        }

        private void SelectNextProbeClicked(object sender, EventArgs e)
        {
            if (m_isConnectableProbe)
                ConnectToSmartProbe();
            else
                SelectNextProbe();
        }

        /// <summary>
        /// Moves to the entry after the active probe, wrapping to the start. With probes [A, B, C]
        /// and B active, index 1 becomes 2 and C is chosen; if the active probe is not in the list
        /// the search stays at 0, so the second entry is chosen. With one probe it wraps back to
        /// that probe, which resets its reading; with none nothing happens.
        /// </summary>
        private void SelectNextProbe()
        {
            int selectedProbe = -1;
            if (m_discoveredProbes.Count > 1)
            {
                selectedProbe = 0;
                for (int n = 0; n < m_discoveredProbes.Count; n++)
                {
                    if (m_discoveredProbes[n] == m_activeProbe)
                    {
                        selectedProbe = n;
                        break;
                    }
                }
            }
            else if (m_discoveredProbes.Count == 1)
            {
                selectedProbe = 0;
            }
            if (selectedProbe >= 0)
            {
                selectedProbe++;
                if (selectedProbe >= m_discoveredProbes.Count)
                    selectedProbe = 0;
                ActivateProbe(m_discoveredProbes[selectedProbe]);
            }
        }

        /// <summary>
        /// Clears the reading, battery and source so no value from the previous probe can be
        /// accepted, and forces a fresh battery read on the next TAProbe reading.
        /// </summary>
        private void ActivateProbe(long address)
        {
            m_activeProbe = address;
            m_activeProbeBattery = 0;
            m_tempCelsius = -999;
            m_sampleSourceType = SPSampleTemperature.ESampleSourceType.ProbeBLE;
            m_firstTemperature = true;
            ShowTemperatureInfo();
            ShowProbeInfo();
        }

        private void AcceptButtonClicked(object sender, EventArgs e)
        {
            m_accepted = TempProbeResultEventArgs.EProbeResult.Accepted;
            TriggerFinishedEvent();
        }

        private void OnEmptyButtonClicked(object sender, EventArgs e)
        {
            m_accepted = TempProbeResultEventArgs.EProbeResult.Empty;
            TriggerFinishedEvent();
        }

        /// <summary>
        /// Picks a value around the expected range, widened by 20% of its span on each side. With
        /// limits 2 and 8 the span is 6, so values fall between 0.8 and 9.2. With no valid limits
        /// the range -20..70 widens to -38..88; with only one valid limit both ends equal it, the
        /// span is 0 and that limit is always returned.
        /// </summary>
        private void GenerateRandomTemperature()
        {
            if (!m_parameters.DemoMode)
                return;
            m_parameters.CalcMinMaxTempCelsius(m_parameters.ViewCelsius, out float? minValue, out float? maxValue);
            Random random = new Random();
            double lowLimit = -20;
            if (TemperatureUtils.IsTempValid(minValue))
                lowLimit = minValue ?? 0;
            else if (TemperatureUtils.IsTempValid(maxValue))
                lowLimit = maxValue ?? -10;
            double highLimit = 70;
            if (TemperatureUtils.IsTempValid(maxValue))
                highLimit = maxValue ?? 0;
            else if (TemperatureUtils.IsTempValid(minValue))
                highLimit = minValue ?? 10;
            double span = (highLimit - lowLimit);
            lowLimit = lowLimit - (span * 0.2);
            highLimit = highLimit + (span * 0.2);
            double randomTemp = random.NextDouble();
            randomTemp *= (highLimit - lowLimit);
            randomTemp += lowLimit;
            m_tempCelsius = (float)NumUtils.RoundDouble(randomTemp, 1);
            ShowTemperatureInfo();
            ShowProbeInfo();
            AcceptTemperatureButton.IsEnabled = true;
        }

        /// <summary>
        /// May be called from BLE threads, so the update is posted to the main thread.
        /// </summary>
        private void ShowStatus(string text)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                StatusLabel.Text = $"[{m_cycle}] {text}";
            });
        }
    }
}
