/*
 * Shows five app settings as a list, and each row carries a label, an info line and the current
 * value read from AppCache.Settings. Tapping a row does one of two things: it toggles the setting
 * in place (language, temperature units, probe type), or it pushes a SelListPage chooser (UI
 * scale, environment) whose ItemSelected callback writes the choice back later. After each change
 * the settings are saved through AppCache.SaveSettings and the whole list is rebuilt by
 * BuildSettingsItems, so labels and values show the current language and state. BuildUI has to run
 * before the list is filled, because the rebuild assigns m_listView.ItemsSource.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

using EldeLio.Utils;
using EldeLio.AppUtils;
using EldeLio.Models.AdminObjects;
using BelneZa;

namespace ValvoTec
{
    public class ObnoliaSettingsPage : ContentPage
    {
        /// <summary>
        /// Backing collection for the list view; each repaint clears and refills it in place, and
        /// it is only replaced when null.
        /// </summary>
        ObservableCollection<SelListItem> m_items;

        /// <summary>
        /// Row keys kept in SelListItem.Key; GetItemValue and ItemSelected both switch on them, so
        /// a new row needs an entry in BuildSettingsItems and a case in both methods.
        /// </summary>
        const int ItemKeyLanguage = 1;
        const int ItemKeyTempUnits = 2;
        const int ItemKeyUiScale = 3;
        const int ItemKeyTempProbeType = 4;
        const int ItemKeyEnvironment = 5;

        ListView m_listView;
        Label m_statusLabel;

        public ObnoliaSettingsPage()
        {
            // BuildUI creates m_listView, so it must come before ItemsSource and ItemTapped are
            // set on it below.
            BuildUI();
            m_items = new ObservableCollection<SelListItem>();
            m_listView.ItemsSource = m_items;
            m_listView.ItemTapped += ItemSelected;
            BuildSettingsItems();
        }

        protected override void OnAppearing()
        {
            // Runs each time the page becomes visible, including on return from a pushed chooser,
            // so the title and sizes reflect the current language and scale.
            base.OnAppearing();
            TranslateUi();
            ResizeUi();
        }

        void TranslateUi()
        {
            Title = Xlt.M("WORD_SETTINGS", "Settings");
        }

        void BuildSettingsItems()
        {
            if (m_items == null)
                m_items = new ObservableCollection<SelListItem>();

            // Every row is rebuilt rather than updated, so the label and info texts are fetched
            // from Xlt.M again and follow a language change.
            m_items.Clear();
            m_items.Add(new SelListItem(ItemKeyLanguage, Xlt.M("SETT_LANG_LABEL", "Language"), Xlt.M("SETT_LANG_INFO", "Language preference")));
            m_items.Add(new SelListItem(ItemKeyTempUnits, Xlt.M("SETT_UNITS_LABEL", "Temperature units"), Xlt.M("SETT_UNITS_INFO", "Celsius or Fahrenheit")));
            m_items.Add(new SelListItem(ItemKeyUiScale, Xlt.M("SETT_UI_SCALE_LABEL", "UI scale"), Xlt.M("SETT_UI_SCALE_INFO", "User interface elements scale")));
            m_items.Add(new SelListItem(ItemKeyTempProbeType, Xlt.M("SETT_PROBE_MODEL_LABEL", "Temperature probe model"), Xlt.M("SETT_PROBE_MODEL_INFO", "'Temp' probe (silver) or 'Smart' probe (black/white)")));
            m_items.Add(new SelListItem(ItemKeyEnvironment, Xlt.M("SETT_ENV_LABEL", "Environment"), Xlt.M("SETT_ENV_INFO", "Use 'Production' unless Beta-testing")));

            // Values are filled in a second pass from the live settings; GetItemValue returns an
            // empty string for any key it does not handle.
            foreach (SelListItem item in m_items)
            {
                item.Value = GetItemValue(item.Key);
            }

            // Detaching and reattaching the same collection makes the ListView rebind all rows
            // from the refreshed items.
            m_listView.ItemsSource = null;
            m_listView.ItemsSource = m_items;
        }

        void RepaintList()
        {
            BuildSettingsItems();
        }

        string GetItemValue(long key)
        {
            string value = string.Empty;
            AppSettings settings = AppCache.Settings;

            switch (key)
            {
                case ItemKeyLanguage:
                    // Any language code other than French is shown as English.
                    switch (settings.LanguageCode)
                    {
                        case ELanguage.French: value = Xlt.M("LANG_FR", "French"); break;
                        default: value = Xlt.M("LANG_EN", "English"); break;
                    }
                    break;
                case ItemKeyTempUnits:
                    value = TemperatureUtils.GetUnitsLabel(settings.UseCelsius);
                    break;
                case ItemKeyUiScale:
                    // UiScale is stored as a fraction and shown as a truncated percentage, e.g.
                    // 1.25 becomes 125 and then "125%".
                    value = $"{(int)(settings.UiScale * 100)}%";
                    break;
                case ItemKeyTempProbeType:
                    // Any probe type other than SmartKType is shown as "Temp".
                    value = settings.ProbeType == EldeLio.TempProbe.ETempProbeType.SmartKType ? Xlt.M("SETT_PROBE_TYP_SMART", "Smart") : Xlt.M("SETT_PROBE_TYP_TEMP", "Temp");
                    break;
                case ItemKeyEnvironment:
                    // The environment comes from Obnolia2DataUtils, not from the AppSettings
                    // object read above.
                    var env = Obnolia2DataUtils.GetApiEnvironment();
                    value = Obnolia2DataUtils.GetEnvironmentLabel(env);
                    break;
            }

            return value;
        }

        void ItemSelected(object sender, ItemTappedEventArgs e)
        {
            // Clears the highlight left by the tap.
            m_listView.SelectedItem = null; // unselect

            SelListItem item = e.Item as SelListItem;

            // A tapped object that is not a SelListItem skips the update and the save, but the
            // list is still repainted below.
            if (item != null)
            {
                AppSettings settings = AppCache.Settings;

                switch (item.Key)
                {
                    case ItemKeyLanguage:
                        // Two-way toggle: English switches to French, and any other code switches
                        // to English.
                        if (settings.LanguageCode == ELanguage.English)
                            settings.LanguageCode = ELanguage.French;
                        else
                            settings.LanguageCode = ELanguage.English;
                        // The language is applied first, then shared texts are reloaded, then the
                        // title; the row texts are refreshed by RepaintList at the end.
                        Obnolia2Lang.ApplyLanguage(settings.LanguageCode);
                        CommonXltTexts.Initialize();
                        TranslateUi();
                        break;
                    case ItemKeyTempUnits:
                        settings.UseCelsius = !settings.UseCelsius;
                        // The flag is set alongside the toggle; nothing on this page clears it.
                        settings.TempUnitsChanged = true;
                        break;
                    case ItemKeyUiScale:
                        // The chooser is pushed and this call returns at once, so the value update
                        // and save below still see the old value; the new value is stored by the
                        // chooser callback.
                        RequestUiScalingFactor();
                        break;
                    case ItemKeyTempProbeType:
                        // Two-way toggle: SmartKType switches to SafeTempsKTypeAdvert, and any
                        // other type switches to SmartKType.
                        if (settings.ProbeType == EldeLio.TempProbe.ETempProbeType.SmartKType)
                            settings.ProbeType = EldeLio.TempProbe.ETempProbeType.SafeTempsKTypeAdvert;
                        else
                            settings.ProbeType = EldeLio.TempProbe.ETempProbeType.SmartKType;
                        break;
                    case ItemKeyEnvironment:
                        RequestEnvironment();
                        break;
                }

                // Updates the tapped row and persists; RepaintList afterwards rebuilds every row
                // anyway.
                item.Value = GetItemValue(item.Key);
                AppCache.SaveSettings();
            }

            RepaintList();
        }

        void RequestUiScalingFactor()
        {
            // Each choice key is the scale as a whole percentage, which the callback divides by
            // 100.
            List<SelListItem> choices = new List<SelListItem>();

            choices.Add(new SelListItem(50, "50%", Xlt.M("SETT_SIZE_TIN", "tiny")));
            choices.Add(new SelListItem(75, "75%", Xlt.M("SETT_SIZE_SML", "smaller")));
            choices.Add(new SelListItem(90, "90%", Xlt.M("SETT_SIZE_SSM", "slightly smaller")));
            choices.Add(new SelListItem(100, "100%", Xlt.M("SETT_SIZE_NRM", "normal")));
            choices.Add(new SelListItem(110, "110%", Xlt.M("SETT_SIZE_SBG", "slightly bigger")));
            choices.Add(new SelListItem(125, "125%", Xlt.M("SETT_SIZE_BGR", "bigger")));
            choices.Add(new SelListItem(150, "150%", Xlt.M("SETT_SIZE_BIG", "big")));
            choices.Add(new SelListItem(175, "175%", Xlt.M("SETT_SIZE_LRG", "large")));
            choices.Add(new SelListItem(200, "200%", Xlt.M("SETT_SIZE_JMB", "jumbo")));

            SelListPage selListPage = new SelListPage(choices, null, false)
            {
                Title = Xlt.M("SETT_UI_SCALE_LABEL", "UI scale")
            };

            selListPage.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    // A key of 125 stores UiScale 1.25; ResizeUi then reapplies the row height and
                    // font size from Uis.
                    AppCache.Settings.UiScale = e.SelectedItem.Key / 100.0;
                    AppCache.SaveSettings();
                    ResizeUi();
                    RepaintList();
                }
            };

            // Not awaited; the choice arrives later through the ItemSelected handler above.
            Navigation.PushAsync(selListPage);
        }

        void RequestEnvironment()
        {
            List<SelListItem> choices = new List<SelListItem>();

            // These keys are cast to int and passed unchanged to SetEnvironment when picked; two
            // rows share the same info text.
            choices.Add(new SelListItem(1, Obnolia2DataUtils.GetEnvironmentLabel(ZalveRix.Obnolia2.EObnolia2Environment.Production), Xlt.M("SETT_ENV_PROD_INFO", "Standard environment")));
            choices.Add(new SelListItem(5, Obnolia2DataUtils.GetEnvironmentLabel(ZalveRix.Obnolia2.EObnolia2Environment.Demo), Xlt.M("SETT_ENV_BETA_INFO", "Beta-testing only")));
            choices.Add(new SelListItem(4, Obnolia2DataUtils.GetEnvironmentLabel(ZalveRix.Obnolia2.EObnolia2Environment.Demo1), Xlt.M("SETT_ENV_BETA_INFO", "Beta-testing only")));

            SelListPage selListPage = new SelListPage(choices, null, false)
            {
                Title = Xlt.M("SETT_ENV_LABEL", "Environment")
            };

            selListPage.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    Obnolia2DataUtils.SetEnvironment((int)e.SelectedItem.Key);
                    AppCache.SaveSettings();
                    RepaintList();
                }
            };

            Navigation.PushAsync(selListPage);
        }

        void BuildUI()
        {
            NavigationPage.SetHasNavigationBar(this, true);

            var rootStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center
            };

            // Row height scales from a base of 72, e.g. Uis.Scale 1.5 gives 108.
            m_listView = new ListView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowHeight = (int)(72*Uis.Scale),
                ItemTemplate = new DataTemplate(typeof(CustomSettingsCell))
            };

            m_statusLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Gray,
                FontSize = Uis.NormalFontSize,
                LineBreakMode = LineBreakMode.WordWrap,
            };

            rootStack.Children.Add(m_listView);
            rootStack.Children.Add(m_statusLabel);
            Content = rootStack;
        }

        /// <summary>
        /// Repeats the sizing done in BuildUI, so a scale change applies without recreating the
        /// page.
        /// </summary>
        void ResizeUi()
        {
            m_listView.RowHeight = (int)(72 * Uis.Scale);
            m_statusLabel.FontSize = Uis.NormalFontSize;
        }
    }
}
