/*
 * Page for editing the high-resolution temperature recorder values of an HBTempSettings object.
 * The constructor builds the controls, wires both buttons and copies the settings into the fields.
 * Accept validates the fields, writes them back into the same settings object, closes the page and
 * raises Completed with that object. Defaults overwrites the object's four values at once and
 * refreshes the fields. When validation fails, nothing is written and the page stays open.
 */
using System;
using EldeLio.HbUtils;
using EldeLio.Utils;
using Xamarin.Forms;

namespace BelneZa
{
    public class SensorSettingsHiResPage : ContentPage
    {
        /// <summary>
        /// Raised only from a successful Accept, with true and the edited settings object. Leaving
        /// by back navigation raises nothing.
        /// </summary>
        public event EventHandler<SensorSettingsEditorPage.ConfigReadEventArgs> Completed = delegate { };

        /// <summary>
        /// Held by reference, so changes made on this page are visible to whoever passed the object
        /// in, even before Completed fires.
        /// </summary>
        private readonly HBTempSettings m_settings;
        private Button m_defaultsButton;
        private Button m_acceptButton;

        private Switch m_hiResEnabledSwitch;
        private Entry m_hiResTempItvSecs;
        private Entry m_hiResTempMinCels;
        private Entry m_hiResTempMaxCels;

        public SensorSettingsHiResPage(HBTempSettings settings)
        {
            m_settings = settings;

            // BuildUi must run first, because it creates the buttons and entries that the
            // following lines and SettingsToUi use.
            BuildUi();
            UIUtils.Buttonize(m_defaultsButton);
            UIUtils.Buttonize(m_acceptButton);

            m_defaultsButton.Clicked += DefaultsButtonOnClicked;
            m_acceptButton.Clicked += AcceptButtonOnClicked;

            SettingsToUi();
        }

        private void AcceptButtonOnClicked(object sender, EventArgs eventArgs)
        {
            // Queued on the main thread, where UiToSettings may show an error and the page pops
            // itself. Completed is raised right after PopAsync is started, without awaiting it.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (UiToSettings())
                {
                    Navigation.PopAsync();
                    Completed(this, new SensorSettingsEditorPage.ConfigReadEventArgs(true, m_settings));
                }
            });
        }

        /// <summary>
        /// Writes the defaults straight into the settings object, not just into the fields, so they
        /// stay even if the user leaves without pressing Accept.
        /// </summary>
        private void DefaultsButtonOnClicked(object sender, EventArgs eventArgs)
        {
            m_settings.HiResTempEnabled = false;
            m_settings.HiResTempItvSecs = 10;
            m_settings.HiResTempMinCels = 50;
            m_settings.HiResTempMaxCels = 100;

            SettingsToUi();
        }

        /// <summary>
        /// Returns true only when both checks pass, and only then are the settings changed. For
        /// example, an interval of 5 or 70000 is refused, and so is min 60 with max 60. Interval 30
        /// with min 20 and max 80 is stored.
        /// </summary>
        private bool UiToSettings()
        {
            bool ok;

            bool hiResEnabled = m_hiResEnabledSwitch.IsToggled;

            // Unparsable text falls back to 10, 50 and 100, the same values the Defaults button
            // uses. An interval that does not fit the 16-bit setting is refused.
            int itv = StrUtils.CvtStrToInt(m_hiResTempItvSecs.Text, 10);
            float minTemp = StrUtils.CvtStrToFloat(m_hiResTempMinCels.Text, 50);
            float maxTemp = StrUtils.CvtStrToFloat(m_hiResTempMaxCels.Text, 100);

            if (itv < 10 || itv > ushort.MaxValue)
            {
                UIUtils.ShowError("Interval must be greater than 10");
                ok = false;
            }
            else if (minTemp >= maxTemp)
            {
                UIUtils.ShowError("Max temperature must be greater than min");
                ok = false;
            }
            else
            {
                m_settings.HiResTempEnabled = hiResEnabled;
                m_settings.HiResTempItvSecs = (ushort)itv;
                m_settings.HiResTempMinCels = minTemp;
                m_settings.HiResTempMaxCels = maxTemp;

                ok = true;
            }

            return ok;
        }

        /// <summary>
        /// Queued on the main thread, so a call from the constructor fills the fields only after
        /// the constructor returns. Values are shown with their default string conversion.
        /// </summary>
        private void SettingsToUi()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                m_hiResEnabledSwitch.IsToggled = m_settings.HiResTempEnabled;
                m_hiResTempItvSecs.Text = "" + m_settings.HiResTempItvSecs;
                m_hiResTempMinCels.Text = "" + m_settings.HiResTempMinCels;
                m_hiResTempMaxCels.Text = "" + m_settings.HiResTempMaxCels;
            });
        }


        /// <summary>
        /// Builds a two-column grid of four label/input rows (enabled switch, interval, min, max)
        /// and a second grid with Defaults and Accept side by side, then stacks both as the page
        /// content. The constructor depends on it assigning every control field.
        /// </summary>
        public void BuildUi()
        {
            Title = "HiRes recorder";
            NavigationPage.SetHasNavigationBar(this, true);

            StackLayout stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical
            };

            // HiRes temp enabled switch
            Label hiResTempEnaLab = new Label { Text = "HiRes recorder enabled", FontSize = Uis.SmallFontSize };
            m_hiResEnabledSwitch = new Switch { HorizontalOptions = LayoutOptions.Start };

            // HiRes temp check interval
            Label hiResTempItvSecs = new Label { Text = "Interval, min. 10s", FontSize = Uis.SmallFontSize };
            m_hiResTempItvSecs = new Entry { FontSize = Uis.NormalFontSize };

            // HiRes temp lower limit
            Label hiResTempMinCelsLab = new Label { Text = "Min. temperature, in " + TemperatureUtils.GetUnitsLabel(true),
                FontSize = Uis.SmallFontSize };
            m_hiResTempMinCels = new Entry { FontSize = Uis.NormalFontSize };

            // HiRes temp upper limit
            Label hiResTempMaxCelsLab = new Label { Text = "Max. temperature, in " + TemperatureUtils.GetUnitsLabel(true),
                FontSize = Uis.SmallFontSize };
            m_hiResTempMaxCels = new Entry { FontSize = Uis.NormalFontSize };

            // Two equal star columns give the labels and the inputs half of the 600-unit width
            // request each.
            Grid configGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 600,
                Margin = new Thickness(8, 12, 8, 0),
                ColumnSpacing = 12
            };
            configGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            configGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            configGrid.Children.Add(hiResTempEnaLab, 0, 0);
            configGrid.Children.Add(m_hiResEnabledSwitch, 1, 0);

            configGrid.Children.Add(hiResTempItvSecs, 0, 1);
            configGrid.Children.Add(m_hiResTempItvSecs, 1, 1);

            configGrid.Children.Add(hiResTempMinCelsLab, 0, 2);
            configGrid.Children.Add(m_hiResTempMinCels, 1, 2);

            configGrid.Children.Add(hiResTempMaxCelsLab, 0, 3);
            configGrid.Children.Add(m_hiResTempMaxCels, 1, 3);

            // Buttons grid
            m_defaultsButton = new Button
            {
                Text = Xlt.M("WORD_DEFAULTS", "Defaults"),
                FontSize = Uis.BigFontSize,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            m_acceptButton = new Button
            {
                Text = Xlt.M("WORD_ACCEPT", "Accept"),
                FontSize = Uis.BigFontSize,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            Grid btnGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 600,
                Margin = new Thickness(0, 6, 0, 6),
                ColumnSpacing = 24
            };
            btnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            btnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            btnGrid.Children.Add(m_defaultsButton, 0, 0);
            btnGrid.Children.Add(m_acceptButton, 1, 0);

            stackLayout.Children.Add(configGrid);
            stackLayout.Children.Add(btnGrid);

            Content = stackLayout;
        }
    }
}
