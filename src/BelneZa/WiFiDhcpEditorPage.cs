/*
 * Edits the DhcpSettings object given to the constructor through a list of tappable rows. The IP
 * type row is always there, and the static IP, mask and gateway rows appear only while DHCP is
 * off. Tapping the type row flips IsDhcp and rebuilds the list. Tapping another row asks for text,
 * writes any non-blank answer into m_settings, calls Validate and rebuilds. Changes are written
 * into m_settings as soon as they are made, and Accept only pops the page.
 */
using System;
using EldeLio.AppUtils;
using EldeLio.HbUtils;
using EldeLio.Utils;
using System.Collections.ObjectModel;
using Xamarin.Forms;


namespace BelneZa {

    public class WiFiDhcpEditorPage : ContentPage {

        #region Attributes

        /// <summary>
        /// All edits are written straight into this object. The page keeps no separate copy to save
        /// or restore.
        /// </summary>
        DhcpSettings m_settings;

        ObservableCollection<SelListItem> m_items;
        ListView m_listView;

        Button m_acceptButton;

        /// <summary>
        /// These numbers serve as list item keys as well as switch cases. BuildListItem,
        /// GetItemValue and ItemSelected all match on them.
        /// </summary>
        const int ItemIpType = 0;
        const int ItemIpAddress = 1;
        const int ItemMask = 2;
        const int ItemGateway = 3;

        #endregion


        #region Constructor and overridden

        public WiFiDhcpEditorPage(DhcpSettings settings) {
            m_settings = settings;
            // BuildUI must run first, because the lines after it use m_listView and
            // m_acceptButton.
            BuildUI();

            m_items = new ObservableCollection<SelListItem>();
            m_listView.ItemsSource = m_items;
            m_listView.ItemTapped += ItemSelected;
            BuildSettingsItems();

            UIUtils.Buttonize(m_acceptButton, 2, 2);
            m_acceptButton.Clicked += AcceptButtonOnClicked;
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            TranslateUi();
            // Row height is recalculated from the current Uis.Scale each time the page appears.
            ResizeUi();
        }
        #endregion


        #region User interface operation

        void TranslateUi() {
            Title = Xlt.M("GW_OPT_IPADDR", "IP address");
        }

        /// <summary>
        /// Closes the page without any further saving, since the settings were already changed as
        /// each row was edited.
        /// </summary>
        void AcceptButtonOnClicked(object sender, EventArgs eventArgs) {
            Device.BeginInvokeOnMainThread(() => {
                Navigation.PopAsync();
            });
        }

        #endregion


        #region Processing

        /// <summary>
        /// Rebuilds the whole list from m_settings after every change, so rows appear or disappear
        /// when the IP type flips.
        /// </summary>
        void BuildSettingsItems() {
            if (m_items == null) {
                m_items = new ObservableCollection<SelListItem>();
            }
            m_items.Clear();

            m_items.Add(BuildListItem(ItemIpType));
            // While DHCP is on, only the type row is listed, so turning DHCP on hides the three
            // static rows.
            if (!m_settings.IsDhcp) {
                m_items.Add(BuildListItem(ItemIpAddress));
                m_items.Add(BuildListItem(ItemMask));
                m_items.Add(BuildListItem(ItemGateway));
            }

            Device.BeginInvokeOnMainThread(() => {
                // Setting ItemsSource to null and back makes the ListView redraw from the rebuilt
                // collection.
                m_listView.ItemsSource = null;
                m_listView.ItemsSource = m_items;
            });
        }

        /// <summary>
        /// An index outside the four keys gives an "&lt;error&gt;" label with an empty value.
        /// </summary>
        public SelListItem BuildListItem(int index) {
            string label = string.Empty;
            string value = GetItemValue(index);
            switch (index) {
                case ItemIpType:
                    label = Xlt.M("GW_OPT_IPTYPE", "IP type");
                    break;
                case ItemIpAddress:
                    label = Xlt.M("GW_OPT_IPADDR", "IP address");
                    break;
                case ItemMask:
                    label = Xlt.M("GW_OPT_NETMASK", "Subnet mask");
                    break;
                case ItemGateway:
                    label = Xlt.M("GW_OPT_DFTGATEWAY", "Default gateway");
                    break;
                default:
                    label = "<" + Xlt.M("WORD_ERROR", "error") + ">";
                    break;
            }

            var item = new SelListItem(index, label) {
                Value = value
            };

            return item;
        }

        /// <summary>
        /// The long key is compared with the int constants. Any other key returns an empty string.
        /// </summary>
        string GetItemValue(long key) {
            string retval = string.Empty;
            switch (key) {
                case ItemIpType:
                    retval = m_settings.IsDhcp ? Xlt.M("GW_ADDR_DHCP", "Dynamic (DHCP)") : Xlt.M("GW_ADDR_STATIC", "Static");
                    break;
                case ItemIpAddress:
                    retval = m_settings.StaticIp;
                    break;
                case ItemMask:
                    retval = m_settings.StaticMask;
                    break;
                case ItemGateway:
                    retval = m_settings.StaticGateway;
                    break;
            }

            return retval;
        }

        void ItemSelected(object sender, ItemTappedEventArgs e) {
            // Clears the row highlight after a tap, so rows do not stay selected.
            m_listView.SelectedItem = null;
            var selItem = e.Item as SelListItem;
            if (selItem != null) {
                switch (selItem.Key) {
                    case ItemIpType:
                        // Toggling rebuilds the list at once, adding or removing the static rows.
                        m_settings.IsDhcp = !m_settings.IsDhcp;
                        BuildSettingsItems();
                        break;
                    case ItemIpAddress:
                        GetIPAddress();
                        break;
                    case ItemMask:
                        GetSubnetMask();
                        break;
                    case ItemGateway:
                        GetGateway();
                        break;
                }
            }
        }


        /// <summary>
        /// The prompt is pre-filled with the current IP. A null, empty or whitespace-only answer
        /// leaves the setting unchanged.
        /// </summary>
        async void GetIPAddress() {
            string value = await UIUtils.InputText(Xlt.M("GW_ENTER_IP", "Enter the static IP"), "",
                m_settings.StaticIp, UIUtils.EInputKbdType.Default);
            if (!string.IsNullOrWhiteSpace(value)) {
                m_settings.StaticIp = value;
                // Validate runs after each assignment, and the rebuild shows the value as it
                // stands after validation.
                m_settings.Validate();
                BuildSettingsItems();
            }
        }

        /// <summary>
        /// Same flow as GetIPAddress, applied to the subnet mask.
        /// </summary>
        async void GetSubnetMask() {
            string value = await UIUtils.InputText(Xlt.M("GW_ENTER_MASK", "Enter the subnet mask"), "",
                m_settings.StaticMask, UIUtils.EInputKbdType.Default);
            if (!string.IsNullOrWhiteSpace(value)) {
                m_settings.StaticMask = value;
                m_settings.Validate();
                BuildSettingsItems();
            }
        }

        /// <summary>
        /// Same flow as GetIPAddress, applied to the default gateway.
        /// </summary>
        async void GetGateway() {
            string value = await UIUtils.InputText(Xlt.M("GW_ENTER_GATEWAY", "Enter the default gateway"), "",
                m_settings.StaticGateway, UIUtils.EInputKbdType.Default);
            if (!string.IsNullOrWhiteSpace(value)) {
                m_settings.StaticGateway = value;
                m_settings.Validate();
                BuildSettingsItems();
            }
        }

        #endregion


        #region User interface

        void BuildUI() {
            NavigationPage.SetHasNavigationBar(this, true);

            var stackLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.Center
            };

            m_listView = new ListView {
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowHeight = (int) (64 * Uis.Scale)
            };
            // Each row is a CustomSettingsCell bound to one SelListItem.
            m_listView.ItemTemplate = new DataTemplate(typeof(CustomSettingsCell));

            // This button is never shown. It only fills the left column so that Accept stays in
            // the right half.
            var transBtn = new Button {
                Text = "",
                FontSize = Uis.BigFontSize,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            m_acceptButton = new Button {
                Text = Xlt.M("WORD_ACCEPT", "Accept"),
                FontSize = Uis.BigFontSize,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var buttonsGrid = new Grid {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 600,
                Margin = new Thickness(0, 6, 0, 6),
                ColumnSpacing = 24
            };
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            buttonsGrid.Children.Add(transBtn, 0, 0);
            buttonsGrid.Children.Add(m_acceptButton, 1, 0);

            stackLayout.Children.Add(m_listView);
            stackLayout.Children.Add(buttonsGrid);
            Content = stackLayout;
        }

        void ResizeUi() {
            m_listView.RowHeight = (int) (64 * Uis.Scale);
        }

        /// <summary>
        /// Shows the item's Label in bold on the left and its Value at the right edge, through the
        /// property names "Label" and "Value".
        /// </summary>
        public class CustomSettingsCell : ViewCell {

            public CustomSettingsCell() {
                var wholeLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(8, 2, 8, 2)
                };

                var inner = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                var lblLabel = new Label {
                    FontSize = Uis.BigFontSize,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    TextColor = UIAttr.GetUiColor(UIAttr.EUiElement.Heading)
            };
                lblLabel.SetBinding(Label.TextProperty, "Label");
                inner.Children.Add(lblLabel);
                var lblValue = new Label {
                    FontSize = Uis.NormalFontSize,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                lblValue.SetBinding(Label.TextProperty, "Value");

                wholeLayout.Children.Add(inner);
                wholeLayout.Children.Add(lblValue);
                
                View = wholeLayout;
            }
        }

        #endregion
    }
}
