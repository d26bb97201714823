/*
 * Shows the cached gateway Wi-Fi settings as tappable rows, writes each edit straight into the
 * cached settings object and then rebuilds the rows. The row keys are the Item constants, which
 * ItemSelected switches on; the IP row opens the DHCP editor instead and relies on OnAppearing to
 * rebuild the rows when this page shows again. Nothing is written to storage until Accept calls
 * AppCache.SaveSettings.
 */
using System;
using System.Collections.ObjectModel;
using EldeLio.AppUtils;
using EldeLio.HbUtils;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;
using Xamarin.Forms;

namespace BelneZa {

    /// <summary>
    /// Editor for the gateway Wi-Fi settings kept in AppCache: SSID, password, security type,
    /// sending interval and, through WiFiDhcpEditorPage, the IP settings. Every edit is applied at
    /// once; Accept saves the settings and closes the page.
    /// </summary>
    public class WiFiSettingsEditorPage : ContentPage {

        /// <summary>
        /// Keys given to the rows in BuildSettingsItems and matched in ItemSelected.
        /// </summary>
        const int ItemSsid = 0;
        const int ItemPassword = 1;
        const int ItemSecurity = 2;
        const int ItemInterval = 3;
        const int ItemIpSettings = 4;

        readonly ObservableCollection<SelListItem> m_items = new ObservableCollection<SelListItem>();
        readonly ListView m_listView;
        readonly Button m_acceptButton;

        /// <summary>
        /// Read afresh from AppCache on every use, so edits change the cached object itself.
        /// </summary>
        WaspFullSettings Settings => AppCache.Settings.BtWaspFullSettings;

        public WiFiSettingsEditorPage() {
            Title = Xlt.M("GW_WIFI_SETTINGS", "Wi-Fi settings");
            m_listView = new ListView {
                RowHeight = (int)(CustomSettingsCell.DefaultRowHeight * Uis.Scale),
                ItemTemplate = new DataTemplate(typeof(CustomSettingsCell)),
                ItemsSource = m_items
            };
            m_listView.ItemTapped += ItemSelected;
            m_acceptButton = new Button { Text = Xlt.M("WORD_ACCEPT", "Accept") };
            UIUtils.Buttonize(m_acceptButton, 2, 2);
            m_acceptButton.Clicked += (s, e) => {
                // Only this button stores the edits; leaving the page another way keeps them in
                // the cache unsaved.
                AppCache.SaveSettings();
                Navigation.PopAsync();
            };
            Content = new StackLayout { Padding = new Thickness(8), Children = { m_listView, m_acceptButton } };
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            // Coming back from the IP editor shows its changes.
            BuildSettingsItems();
        }

        void BuildSettingsItems() {
            // The rows are cleared and re-added each time, so the list always shows the current
            // values.
            m_items.Clear();
            m_items.Add(new SelListItem(ItemSsid, Xlt.M("GW_OPT_SSID", "Wi-Fi SSID")) { Value = Settings.Ssid });
            // The password shows as one asterisk per character: "abc123" becomes "******".
            m_items.Add(new SelListItem(ItemPassword, Xlt.M("GW_OPT_PASS", "Wi-Fi password")) { Value = new string('*', Settings.Pass.Length) });
            m_items.Add(new SelListItem(ItemSecurity, Xlt.M("GW_OPT_STYPE", "Security type")) { Value = Settings.SecurityTypeLabel() });
            m_items.Add(new SelListItem(ItemInterval, Xlt.M("GW_OPT_SEND_ITV", "Sending interval")) { Value = Settings.SendInterval + " min" });
            m_items.Add(new SelListItem(ItemIpSettings, Xlt.M("GW_OPT_IPADDR", "IP address")) { Value = Settings.GetIpAddressLabel() });
        }

        async void ItemSelected(object sender, ItemTappedEventArgs e) {
            m_listView.SelectedItem = null;
            // A tap on anything that is not a SelListItem gives a null key, matches no case and
            // only rebuilds the rows.
            switch ((e.Item as SelListItem)?.Key) {
                case ItemSsid:
                    // InputText returns null on cancel, and ?? then keeps the old value.
                    Settings.Ssid = await UIUtils.InputText(Xlt.M("GW_ENTER_SSID", "Enter the Wi-Fi SSID"), "", Settings.Ssid, UIUtils.EInputKbdType.Default) ?? Settings.Ssid;
                    break;
                case ItemPassword:
                    Settings.Pass = await UIUtils.InputText(Xlt.M("GW_ENTER_PASS", "Enter the Wi-Fi password"), "", Settings.Pass, UIUtils.EInputKbdType.Default) ?? Settings.Pass;
                    break;
                case ItemSecurity:
                    // Tapping steps through the security types.
                    Settings.SecurityType = (GatewayConfig.EWifiAuthType)(((int)Settings.SecurityType + 1) % Enum.GetValues(typeof(GatewayConfig.EWifiAuthType)).Length);
                    break;
                case ItemInterval:
                    string minutes = await UIUtils.InputText(Xlt.M("GW_ENTER_INTERVAL", "Enter the sending interval, in minutes"), "", "" + Settings.SendInterval, UIUtils.EInputKbdType.Phone);
                    // The current interval is passed as the fallback for the typed text.
                    Settings.SendInterval = StrUtils.CvtStrToInt(minutes, Settings.SendInterval);
                    break;
                case ItemIpSettings:
                    await Navigation.PushAsync(new WiFiDhcpEditorPage(Settings.IpSettings));
                    // Returns without rebuilding, because OnAppearing rebuilds the rows when this
                    // page shows again after the DHCP editor.
                    return;
            }
            // Rebuilt after each edit so the changed row shows its new value.
            BuildSettingsItems();
        }
    }
}
