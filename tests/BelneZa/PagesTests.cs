/*
 * Drives single BelneZa pages and controls through the shared Ui screen and checks what they show
 * and hand back: the check list, the DHCP and hi-res sensor editors, the web view, the selection
 * list, text prompts, saved settings and the layout controls. Each test opens its page with
 * Ui.Open and acts by tapping shown text or sending Ui.Do commands. It then reads Ui.Text, the
 * screen's text dump, or the values the page returned. The StandIn collection keeps these tests
 * from running in parallel with the others that share the screen.
 */
using System.Collections.Generic;
using System.Linq;
using BelneZa;
using BelneZa.Controls;
using BelneZa.UI;
using EldeLio.AppUtils;
using EldeLio.HbUtils;
using Xamarin.Forms;
using Xunit;

namespace Tests.BelneZa
{
    [Collection("StandIn")]
    public class PagesTests
    {
        public PagesTests()
        {
            // Fails each test at once if the shared screen was never set up.
            Assert.NotNull(Ui.Screen);
        }

        private static List<CheckListItem> Units()
        {
            return new List<CheckListItem>
            {
                new CheckListItem { Key = 1, Label = "Walk-in cooler", DetailText = "Kitchen" },
                new CheckListItem { Key = 2, Label = "Freezer", DetailText = "Back store" },
                new CheckListItem { Key = 3, Label = "Soup well", DetailText = "Front counter" },
            };
        }

        [Fact]
        public void CheckListTogglesAllOnOffFiltersAndAccepts()
        {
            List<CheckListItem> accepted = null;
            // The third argument true adds the [m1 Filter] menu item, and the two-argument page
            // opened at the end shows none.
            var page = new CheckListPage(Units(), "Units", true);
            page.Accepted += (s, e) => accepted = e.Items;
            Ui.Open(page);
            Assert.Contains("[m1 Filter]", Ui.Text);
            // Plus checks all three units, so three text lines carry the checked image, and minus
            // clears them all.
            Ui.Tap("sign_plus_32.png");
            Assert.Equal(3, Regex("item_checked_128"));
            Ui.Tap("sign_minus_32.png");
            Assert.Equal(0, Regex("item_checked_128"));

            Ui.Do("menu 1");
            Ui.WaitFor("Enter a search phrase");
            // Filtering on back store hides Walk-in cooler but leaves Freezer, whose detail is
            // Back store, so the match ignores case.
            Ui.Do("back store");
            Assert.DoesNotContain("Walk-in cooler", Ui.Text);
            Ui.Tap("Freezer");
            Ui.Tap("(Accept)");
            // Freezer is the only unit checked after the minus tap, so key 2 is the only checked
            // item in the accepted list.
            Assert.Equal(new long[] { 2 }, accepted.Where(i => i.IsChecked).Select(i => i.Key));

            Ui.Open(new CheckListPage(Units()));
            Assert.DoesNotContain("Filter", Ui.Text);
        }

        /// <summary>
        /// Counts the lines of screen text that contain the string, as a plain substring rather
        /// than a pattern.
        /// </summary>
        private static int Regex(string text)
        {
            return Ui.Text.Split('\n').Count(l => l.Contains(text));
        }

        [Fact]
        public void DhcpEditorSwitchesToStaticAndRefusesABadAddress()
        {
            var settings = new DhcpSettings();
            Ui.Open(new WiFiDhcpEditorPage(settings));
            // Tapping IP type moves the editor from DHCP to Static, and the IsDhcp false assert
            // below confirms it.
            Ui.Tap("IP type");
            Ui.WaitFor("Static");
            Ui.Tap("IP address");
            Ui.WaitFor("Enter the static IP");
            Ui.Do("10.0.0.7");
            Ui.WaitFor("10.0.0.7");
            Ui.Tap("Subnet mask");
            Ui.Do("255.255.300.0");
            Ui.Tap("Default gateway");
            Ui.Do("not an address");
            Assert.False(settings.IsDhcp);
            Assert.Equal("10.0.0.7", settings.StaticIp);
            Assert.Equal("255.255.255.0", settings.StaticMask);
            Assert.Equal("0.0.0.0", settings.StaticGateway);
        }

        [Fact]
        public void HiResSettingsRefuseShortIntervalsAndAnInvertedRange()
        {
            var settings = new HBTempSettings();
            HBTempSettings saved = null;
            var page = Ui.Open(new SensorSettingsHiResPage(settings));
            page.Completed += (s, e) => saved = e.Settings;
            // type n v writes v into field n, so an interval of 5 in field 2 breaks the over-10
            // rule.
            Ui.Do("type 2 5");
            Ui.Tap("(Accept)");
            Ui.WaitForNotice("Interval must be greater than 10");
            Ui.Do("type 2 30");
            // Field 3 is the minimum, as the 60 asserted at the end shows, and 120 there is
            // refused as not below the max, so nothing is saved yet.
            Ui.Do("type 3 120");
            Ui.Tap("(Accept)");
            Ui.WaitForNotice("Max temperature must be greater than min");
            Assert.Null(saved);
            Ui.Do("type 3 60");
            // toggle 1 turns on HiResTempEnabled, and Accept then hands back the same settings
            // object, edited in place.
            Ui.Do("toggle 1");
            Ui.Tap("(Accept)");
            Assert.Same(settings, saved);
            Assert.True(saved.HiResTempEnabled);
            Assert.Equal(30, saved.HiResTempItvSecs);
            Assert.Equal(60f, saved.HiResTempMinCels);
        }

        [Fact]
        public void WebViewPageShowsTheAddressAndStepsBackInItsOwnHistory()
        {
            Ui.Open(new WebviewPage("Help", "file:///help/index.html"));
            Assert.Contains("(web page file:///help/index.html)", Ui.Text);
            // After menu 1, back steps through the web view's own history instead of closing the
            // page, so the Help title stays.
            Ui.Do("menu 1");
            Ui.Do("back");
            Assert.Contains("==== Help ====", Ui.Text);
        }

        [Fact]
        public void SelListPagePicksARowAndStaysOpen()
        {
            SelListItem picked = null;
            // With these arguments the page shows the Please select title and stays open after a
            // pick, as the asserts check.
            var page = new SelListPage(new List<SelListItem> { new SelListItem(50, "50%", "tiny"), new SelListItem(125, "125%", "bigger") }, null, false);
            page.ItemSelected += (s, e) => picked = e.SelectedItem;
            Ui.Open(page);
            Assert.Contains("==== Please select ====", Ui.Text);
            Ui.Tap("125%");
            Assert.Equal(125, picked.Key);
            Assert.Contains("Please select", Ui.Text);
        }

        [Fact]
        public void PromptAnswerIsReturnedAndCancelGivesNull()
        {
            Ui.Open(new ContentPage { Title = "Dialogs" });
            // The prompt is started on the screen's thread and answered afterwards with Ui.Do, and
            // an empty answer cancels it, giving null.
            var answer = Ui.Screen.Invoke(() => UIUtils.InputText("How many?", "Count", "3", UIUtils.EInputKbdType.Phone));
            Ui.WaitFor("How many?");
            Ui.Do("7");
            Assert.Equal("7", answer.Result);
            var cancelled = Ui.Screen.Invoke(() => UIUtils.InputText("How many?", "Count", "", UIUtils.EInputKbdType.Default));
            Ui.Do("");
            Assert.Null(cancelled.Result);
            // LockUI with true shows the loading text, which the log records with a * Loading:
            // prefix.
            Ui.Screen.Invoke(() => UIUtils.LockUI(true, "Sending data"));
            Assert.Contains("* Loading: Sending data", Ui.Log.ToString());
        }

        [Fact]
        public void SettingsAreSavedAndReadBackAfterAReload()
        {
            var screen = Ui.Screen;
            // The settings are loaded, changed, persisted and loaded again, so the asserts read
            // the values after a reload.
            AppCache.LoadSettings();
            AppCache.Settings.UiScale = 1.5;
            AppCache.Settings.SetCustomSetting("Obnolia2Environment", "5");
            // PersistProbeState stores the address as LastUsedProbe and false as UseCelsius, and
            // both are checked after the reload.
            AppCache.PersistProbeState(0xA1B2C3D4E5F6, 80, false);
            AppCache.LoadSettings();
            Assert.Equal(1.5, AppCache.Settings.UiScale);
            Assert.Equal(0xA1B2C3D4E5F6, AppCache.Settings.LastUsedProbe);
            Assert.False(AppCache.Settings.UseCelsius);
            Assert.Equal("5", AppCache.Settings.GetCustomSettings("Obnolia2Environment", "1"));
            // At a UiScale of 1.5 the normal font size is 30.
            Assert.Equal(30, Uis.NormalFontSize);
            // Restores scale 1 and Celsius and saves them, so later tests that read the saved
            // settings start from those values.
            AppCache.Settings.UiScale = 1.0;
            AppCache.Settings.UseCelsius = true;
            AppCache.SaveSettings();
        }

        [Fact]
        public void ControlsAreLaidOutWithTheirValues()
        {
            Ui.Screen.Invoke(() =>
            {
                var wrap = new WrapLayout { SpacingX = 5, SpacingY = 5, IsPlatformEnabled = true };
                foreach (double h in new[] { 20.0, 20.0, 30.0, 10.0 })
                    wrap.Children.Add(new BoxView { WidthRequest = 40, HeightRequest = h, IsPlatformEnabled = true });
                // In width 100 with 40-wide boxes and spacing 5, the second box sits at x 45. A
                // third would end at 130, so it wraps to y 25, which is the first row's height 20
                // plus 5.
                wrap.Layout(new Rectangle(0, 0, 100, 200));
                Assert.Equal(new Rectangle(45, 0, 40, 20), wrap.Children[1].Bounds);
                Assert.Equal(new Rectangle(0, 25, 40, 30), wrap.Children[2].Bounds);
                Assert.Equal(new Rectangle(45, 25, 40, 10), wrap.Children[3].Bounds);
                wrap.Children[2].IsVisible = false;
                Assert.Equal(45, wrap.Measure(100, double.PositiveInfinity).Request.Height);

                var column = new WrapLayout { Orientation = StackOrientation.Vertical, SpacingX = 5, SpacingY = 5, IsPlatformEnabled = true };
                foreach (double w in new[] { 20.0, 20.0, 40.0, 10.0, 10.0 })
                    column.Children.Add(new BoxView { WidthRequest = w, HeightRequest = 20, IsPlatformEnabled = true });
                // In height 50, two 20-high boxes fit per column. The second column starts at x
                // 25, which is the first column's width 20 plus 5, and takes the 40-wide box. The
                // third column starts at 25 + 40 + 5 = 70.
                column.Layout(new Rectangle(0, 0, 200, 50));
                Assert.Equal(new Rectangle(25, 0, 40, 20), column.Children[2].Bounds);
                Assert.Equal(new Rectangle(70, 0, 10, 20), column.Children[4].Bounds);
                Assert.Equal(130, column.Measure(double.PositiveInfinity, 50).Request.Width);

                // Progress 1.7 is set before any layout, and the later 0.25 of the 300 width gives
                // the fill child a width of 75.
                var progress = new ProgressBox { Progress = 1.7, IsPlatformEnabled = true };
                progress.Layout(new Rectangle(0, 0, 300, 20));
                progress.Progress = 0.25;
                Assert.Equal(75, progress.Children[0].WidthRequest);

                // Danger shows red, and disabling the tile turns it grey 999999.
                var tile = new OptionTile { LabelText = "Logs", AlertLevel = OptionTile.EAlertLevel.Danger };
                Assert.Equal(Color.Red, tile.BackgroundColor);
                tile.Enabled = false;
                Assert.Equal(Color.FromHex("999999"), tile.BackgroundColor);

                // The cell's labels, flattened one stack level deep, show the label, the detail
                // and the value in that order.
                var cell = new CustomSettingsCell { BindingContext = new SelListItem(1, "Language", "Language preference") { Value = "English" } };
                var texts = ((StackLayout)cell.View).Children.SelectMany(v => v is StackLayout s ? s.Children : new List<View> { v }).OfType<Label>().Select(l => l.Text);
                Assert.Equal(new[] { "Language", "Language preference", "English" }, texts);
            });
        }
    }
}
