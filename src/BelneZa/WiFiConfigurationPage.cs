/*
 * Shows the Wi-Fi settings in AppCache.Settings.BtWaspFullSettings and sends them over BLE
 * advertising as a timed sequence. Start checks the settings, builds the configuration packets,
 * locks the UI and runs a one-second loop. Each tick runs on the main thread and advances a small
 * state machine: it advertises a start header for 30 seconds, then each packet for 5 seconds. The
 * Stop button, an advertising failure and the end of the packets each end the run through
 * StopAdvertising, which clears the loop flag, stops the radio and unlocks the UI. Progress is
 * written to a log label, with the newest line at the top.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EldeLio.AppUtils;
using EldeLio.HbUtils;
using EldeLio.Utils;
using Xamarin.Forms;


namespace BelneZa {

    public class WiFiConfigurationPage : ContentPage {

        #region Attributes

        Grid m_detailsGrid;
        Button m_startButton;
        Button m_stopButton;
        ProgressBar m_progressBar;
        Label m_progressLabel;
        Label m_statusLabel;

        /// <summary>
        /// One BLE peripheral is used for the page's lifetime, and every start and stop of
        /// advertising goes through it.
        /// </summary>
        readonly IBTPeripheralInterface m_ble = BTFactory.GetBtPeripheralInterface();
        /// <summary>
        /// Rebuilt on each Start. AdvertisingTick indexes it with m_packetToSend and uses its count
        /// for the progress total.
        /// </summary>
        List<WaspFullSettings.CfgPacket> m_packets = new List<WaspFullSettings.CfgPacket>();

        /// <summary>
        /// None lasts one tick, Header lasts HeaderSendSecs ticks and each Packet lasts
        /// PacketSendSecs ticks. Finished is set on the tick that passes the last packet, and that
        /// same tick stops advertising.
        /// </summary>
        enum EAdvertisingStep { None, Header, Packet, Finished}
        /// <summary>
        /// Step lengths are counted in loop ticks, and the loop waits one second per tick.
        /// </summary>
        const int HeaderSendSecs = 30;
        const int PacketSendSecs = 5;

        /// <summary>
        /// Set by StartAdvertising and cleared by StopAdvertising. The loop reads it before each
        /// wait, so a stop ends the loop at its next check.
        /// </summary>
        bool m_canAdvertise = false;
        int m_advertisingRun;           // the Start that the running loop belongs to
        EAdvertisingStep m_sendStep = EAdvertisingStep.None;
        /// <summary>
        /// Ticks spent in the current step. It returns to 0 each time the step changes.
        /// </summary>
        int m_timeInStep = 0;
        int m_totalAdvertisingTime = 0;
        int m_packetToSend = 0;

        #endregion


        #region Constructor

        public WiFiConfigurationPage(long deviceAddress) {
            // The address filter is set before the page is shown, so row 0 of the details grid
            // shows it on first appearance.
            AppCache.Settings.BtWaspFullSettings.InitializeWaspAddressFilter(deviceAddress);
            BuildUI();

            // ... Toolbar
            NavigationPage.SetHasBackButton(this, true);
            Title = Xlt.M("GW_WIFI_CONFIG", "Wi-Fi Configuration");

            AddLogLine(Xlt.M("WORD_READY", "Ready"));
            UIUtils.Buttonize(m_startButton, 2, 2);
            UIUtils.Buttonize(m_stopButton, 2, 2);
            m_startButton.Clicked += StartConfiguring;
            m_stopButton.Clicked += StopConfiguring;
        }

        #endregion


        #region Overridden

        /// <summary>
        /// The grid is refreshed on every appearance, so edits made on the page opened by Edit show
        /// when the user comes back.
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();
            ShowConfiguration();
        }

        #endregion


        #region Events processing

        /// <summary>
        /// The log is cleared first, so it holds only the lines of this run.
        /// </summary>
        void StartConfiguring(object sender, EventArgs eventArgs) {
            ClearLog();
            StartAdvertising();
        }

        void StopConfiguring(object sender, EventArgs e) {
            StopAdvertising(Xlt.M("GW_INTERRUPTED", "Interrupted"));
        }

        void EditConfiguration() {
            Device.BeginInvokeOnMainThread(() => {
                WiFiSettingsEditorPage editor = new WiFiSettingsEditorPage();
                Navigation.PushAsync(editor);
            });
        }

        #endregion


        #region Content 

        /// <summary>
        /// New lines are put above the old ones and are also written to the console. A null text
        /// clears the log instead. The label is changed on the main thread because this is called
        /// from the async loop and from ticks.
        /// </summary>
        void AddLogLine(string text) {
            Device.BeginInvokeOnMainThread(() => {
                if (text != null) {
                    Console.WriteLine(text);
                    m_progressLabel.Text = text + "\n" + m_progressLabel.Text;
                }
                else {
                    ClearLog();
                }
            });
        }

        void AddLogLine<T>(string prefix, T value) {
            AddLogLine($"{prefix}: {value}");
        }

        void ClearLog() {
            Device.BeginInvokeOnMainThread(() => {
                m_progressLabel.Text = "";
            });

        }

        /// <summary>
        /// Besides the app-wide lock with its message, the progress bar is shown only while the UI
        /// is locked.
        /// </summary>
        void LockUI(bool lockOn, string message = "") {
            UIUtils.LockUI(lockOn, message);
            Device.BeginInvokeOnMainThread(() => m_progressBar.IsVisible = lockOn);
        }

        #endregion


        #region Config settings operation

        /// <summary>
        /// The grid's children are removed first, so repeated calls replace the nine rows rather
        /// than stacking new labels on the old ones. The password appears only as one asterisk per
        /// character.
        /// </summary>
        void ShowConfiguration() {
            Device.BeginInvokeOnMainThread(() => {
                m_detailsGrid.Children.Clear();
                SetGridDetail(0, Xlt.M("GW_OPT_DEV_SN", "Device SN"), AppCache.Settings.BtWaspFullSettings.WaspAddrFilter);
                SetGridDetail(1, Xlt.M("GW_OPT_SSID", "Wi-Fi SSID"), AppCache.Settings.BtWaspFullSettings.Ssid);
                SetGridDetail(2, Xlt.M("GW_OPT_SSID_LEN", "SSID length"), "" + AppCache.Settings.BtWaspFullSettings.Ssid.Length);
                SetGridDetail(3, Xlt.M("GW_OPT_PASS", "Wi-Fi password"), new string('*', AppCache.Settings.BtWaspFullSettings.Pass.Length));
                SetGridDetail(4, Xlt.M("GW_OPT_PASS_LEN", "Password length"), "" + AppCache.Settings.BtWaspFullSettings.Pass.Length);
                SetGridDetail(5, Xlt.M("GW_OPT_STYPE", "Security type"), AppCache.Settings.BtWaspFullSettings.SecurityTypeLabel());
                SetGridDetail(6, Xlt.M("GW_OPT_IPADDR", "IP address"), AppCache.Settings.BtWaspFullSettings.GetIpAddressLabel());
                SetGridDetail(7, Xlt.M("GW_OPT_SEND_ITV", "Sending interval"), "" + AppCache.Settings.BtWaspFullSettings.SendInterval + " min");
                // Yes is shown in upper case and No as translated.
                SetGridDetail(8, Xlt.M("GW_OPT_IS_DISCONN", "Is disconnecting"),
                    AppCache.Settings.BtWaspFullSettings.HasFeature(1u) ? 
                    Xlt.M("WORD_YES", "Yes").ToUpper() : 
                    Xlt.M("WORD_NO", "No"));
            });
        }

        /// <summary>
        /// Puts the name with a trailing colon in column 0 and the value in column 1 of the given
        /// row.
        /// </summary>
        void SetGridDetail(int row, string name, string detail) {
            m_detailsGrid.Children.Add(
                new Label { Text = name + ": ", FontSize = Uis.NormalFontSize },
                0, row);
            m_detailsGrid.Children.Add(
                new Label { Text = detail, FontSize = Uis.NormalFontSize },
                1, row);
        }

        #endregion


        #region UI management

        void BuildUI() {
            // ... Main frame
            m_detailsGrid = new Grid {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 600,
                ColumnSpacing = 12,
                RowSpacing = 0
            };
            // The name column takes the width of its widest label, and the value column gets the
            // rest.
            m_detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            m_detailsGrid.ColumnDefinitions.Add(new ColumnDefinition());

            ScrollView detailsView = new ScrollView {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Content = m_detailsGrid
            };

            m_startButton = new Button {
                Text = Xlt.M("WORD_START", "Start"),
                FontSize = Uis.BigFontSize
            };
            m_stopButton = new Button {
                Text = Xlt.M("WORD_STOP", "Stop"),
                FontSize = Uis.BigFontSize
            };
            Grid buttonsGrid = new Grid {
                Margin = new Thickness(0, 8, 0, 8),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 600
            };
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            buttonsGrid.Children.Add(m_startButton, 0, 0);
            buttonsGrid.Children.Add(m_stopButton, 1, 0);

            m_progressBar = new ProgressBar { IsVisible = false };

            m_progressLabel = new Label {
                LineBreakMode = LineBreakMode.WordWrap,
                HeightRequest = 120
            };
            ScrollView logView = new ScrollView {
                Content = m_progressLabel,
                BackgroundColor = Color.FromHex("fffffde8")
            };

            m_statusLabel = new Label {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            // ... Main layout
            StackLayout stackLayout = new StackLayout {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            int topPadding = 8;
            // On iOS only, the top padding grows by 20, from 8 to 28.
            if (Device.RuntimePlatform == Device.iOS) {
                topPadding += 20;
            }
            stackLayout.Padding = new Thickness(8, topPadding, 8, 4);
            stackLayout.Children.Add(detailsView);
            stackLayout.Children.Add(buttonsGrid);
            stackLayout.Children.Add(m_progressBar);
            stackLayout.Children.Add(logView);
            stackLayout.Children.Add(m_statusLabel);
            Content = stackLayout;

            // ... Toolbar
            var editConfig = new ToolbarItem(Xlt.M("WORD_EDIT", "Edit"), null, EditConfiguration) {
                Order = ToolbarItemOrder.Primary
            };
            // The Edit item calls EditConfiguration, which pushes WiFiSettingsEditorPage.
            ToolbarItems.Add(editConfig);
        }

        #endregion

        #region Advertising

        /// <summary>
        /// Being async void, this returns to the click handler at its first await, and the loop
        /// then keeps running in the background. Invalid settings or Bluetooth being off log a
        /// message and return before any state is changed.
        /// </summary>
        async void StartAdvertising() {
            if (!AppCache.Settings.BtWaspFullSettings.AreSettingsValid(out string problems)) {
                AddLogLine(problems);
                return;
            }
            if (!m_ble.IsBluetoothPoweredOn()) {
                AddLogLine(Xlt.M("GW_BT_IS_OFF", "Bluetooth not powered on"));
                return;
            }

            // Validate runs before the grid is redrawn and before the packets are built, so both
            // use the values left after validation.
            AppCache.Settings.BtWaspFullSettings.Validate();
            ShowConfiguration();

            m_packets = AppCache.Settings.BtWaspFullSettings.BuildConfigPackets();
            AddLogLine(string.Format(Xlt.M("GW_PREPARED_PACKETS", "Prepared {0} configuration packets"), m_packets.Count));

            // All step counters are reset, so a second Start begins again at None with an empty
            // progress bar.
            m_canAdvertise = true;
            m_timeInStep = 0;
            m_totalAdvertisingTime = 0;
            m_packetToSend = 0;
            m_sendStep = EAdvertisingStep.None;
            m_progressBar.Progress = 0;

            LockUI(true, Xlt.M("GW_CFG_IN_PROGRESS", "Configuration in progress"));

            // Each tick is posted to the main thread because AdvertisingTick updates the progress
            // bar and the labels directly.
            // A loop left from before a Stop ends, without a tick, once a newer Start has begun.
            int run = ++m_advertisingRun;
            while (m_canAdvertise && run == m_advertisingRun) {
                await Task.Delay(1000);
                Device.BeginInvokeOnMainThread(() => {
                    if (run == m_advertisingRun)
                        AdvertisingTick();
                });
            }

            // Logged once the loop has exited.
            AddLogLine(Xlt.M("WORD_READY", "Ready"));
        }


        /// <summary>
        /// Runs once per second. With 3 packets: tick 1 moves None to Header and advertises the
        /// start string. Tick 31 starts packet 1/3, tick 36 packet 2/3 and tick 41 packet 3/3. Tick
        /// 46 sets Finished and stops advertising.
        /// </summary>
        void AdvertisingTick() {
            m_totalAdvertisingTime++;
            m_timeInStep++;

            // The total is 30 + 5 × packet count seconds, so with 3 packets tick 45 gives 1.0.
            float progress = m_totalAdvertisingTime / (float)(HeaderSendSecs + m_packets.Count * PacketSendSecs);
            m_progressBar.Progress = progress;

            int stepDelay = 0;
            switch (m_sendStep) {
                case EAdvertisingStep.None:
                    stepDelay = 0;
                    break;
                case EAdvertisingStep.Header:
                    stepDelay = HeaderSendSecs;
                    break;
                case EAdvertisingStep.Packet:
                    stepDelay = PacketSendSecs;
                    break;
            }

            // None has a delay of 0, so the first tick always moves on to Header.
            if (m_timeInStep >= stepDelay) {
                m_timeInStep = 0;
                switch (m_sendStep) {
                    case EAdvertisingStep.None:
                        m_sendStep = EAdvertisingStep.Header;
                        break;
                    case EAdvertisingStep.Header:
                        m_sendStep = EAdvertisingStep.Packet;
                        m_packetToSend = 0;
                        break;
                    case EAdvertisingStep.Packet:
                        m_packetToSend++;
                        // When m_packetToSend passes the last index, the run is finished. The
                        // check below then takes the else branch and stops.
                        if (m_packetToSend >= m_packets.Count) {
                            m_sendStep = EAdvertisingStep.Finished;
                        }
                        break;
                    default:
                        m_canAdvertise = false;
                        break;
                }

                // Only Header and Packet steps reach this point, so packetDesc gets one of the two
                // strings built below.
                if (m_canAdvertise && m_sendStep != EAdvertisingStep.Finished) {
                    string packetDesc = string.Empty;
                    switch (m_sendStep) {
                        case EAdvertisingStep.Header:
                            packetDesc = AppCache.Settings.BtWaspFullSettings.BuildCfgStartBroadcastString();
                            break;
                        case EAdvertisingStep.Packet:
                            packetDesc = AppCache.Settings.BtWaspFullSettings.BuildCfgAdvertisementString(m_packets, m_packetToSend);
                            break;
                    }

                    // The advertised text is left unchanged. Only the copy written to the log has
                    // the password replaced by asterisks.
                    string loggedPacket = packetDesc;
                    string pass = AppCache.Settings.BtWaspFullSettings.Pass;
                    if (!string.IsNullOrEmpty(pass)) {
                        // Keep the password out of the log
                        loggedPacket = packetDesc.Replace(pass, new string('*', pass.Length));
                    }

                    // An empty description advertises nothing, but the step still runs for its
                    // full time.
                    if (packetDesc.Length > 0) {
                        // The previous advertisement is stopped before each new one, so only one
                        // payload is advertised at a time.
                        m_ble.StopAdvertising();
                        string error;
                        if (m_ble.StartAdvertising(packetDesc, out error)) {
                            AddLogLine($" >> [{loggedPacket}]");
                            // Packet steps add their one-based position, for example "name 2/3".
                            string info = m_sendStep == EAdvertisingStep.Header ? Xlt.M("GW_CFG_HEADER", "Configuration start") : m_packets[m_packetToSend].PacketName;
                            if (m_sendStep == EAdvertisingStep.Packet) {
                                info += $" {m_packetToSend + 1}/{m_packets.Count}";
                            }
                            AddLogLine(info);
                        }
                        else {
                            AddLogLine(Xlt.M("GW_CFG_ADV_ERROR", "ERROR, BLE advertising failed"));
                            // A failed start ends the whole run, unlocks the UI and shows the
                            // error text, or a generic one if none was given.
                            StopAdvertising(Xlt.M("WORD_READY", "Ready"));
                            UIUtils.ShowError(error ?? Xlt.M("WORD_ERROR", "Error"), 2000);
                        }
                    }
                }
                else {
                    StopAdvertising(Xlt.M("WORD_READY", "Ready"));
                }
            }
        }

        /// <summary>
        /// Clearing m_canAdvertise ends the loop at its next check.
        /// </summary>
        void StopAdvertising(string message) {
            m_canAdvertise = false;
            m_ble.StopAdvertising();
            LockUI(false, message);
        }

        #endregion
    }
}
