/*
 * Tests the temperature-log screens end to end. Each test gets a new AppRun, started as a fresh
 * install and signed in as the cook, and begins on the STORE-101 task list. The tests drive the
 * app with text commands, then check the server through ServerLog and ServerEntries, which fetch a
 * log or its entries as JSON using a bearer token. The assertions depend on the server's data: log
 * 9001 holds three food items with menu items 701 to 703, and log 9002 holds equipment entries.
 */
using System;
using System.Linq;
using EldeLio.AppUtils;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.ValvoTec
{
    /// <summary>
    /// xUnit runs the classes of one collection one at a time, which these classes need because
    /// they share Ui.Screen, the settings file and the environment variable.
    /// </summary>
    [Collection("StandIn")]
    public class LogTests : IDisposable
    {
        private readonly AppRun m_app = new AppRun();

        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from a newly launched,
        /// signed-in app with its own server.
        /// </summary>
        public LogTests()
        {
            m_app.Start();
            m_app.SignIn("cook", "cook-pass");
            Ui.WaitFor("STORE-101 - Current Tasks");
        }

        public void Dispose()
        {
            m_app.Dispose();
        }

        private JObject ServerLog(int id)
        {
            // Builds a new HttpClient and blocks on the result; the body must be a JSON object, or
            // Parse throws.
            return JObject.Parse(new System.Net.Http.HttpClient().Send(Request($"svc/service/temperaturelog/{id}")).Content.ReadAsStringAsync().Result);
        }

        private JArray ServerEntries(int id)
        {
            return JArray.Parse(new System.Net.Http.HttpClient().Send(Request($"svc/service/temperaturelog/{id}/entry")).Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Signs in anew on every call by posting a password grant as a form to auth/oauth/token,
        /// then returns a GET for path with the access_token in a Bearer header. Paths are appended
        /// directly to BaseUrl, so they carry no leading slash.
        /// </summary>
        private System.Net.Http.HttpRequestMessage Request(string path)
        {
            var http = new System.Net.Http.HttpClient();
            var login = http.PostAsync(m_app.Server.BaseUrl + "auth/oauth/token", new System.Net.Http.StringContent("username=cook&password=cook-pass&grant_type=password",
                System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
            var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, m_app.Server.BaseUrl + path);
            request.Headers.Add("Authorization", "Bearer " + (string)JObject.Parse(login)["access_token"]);
            return request;
        }

        [Fact]
        public void TaskListShowsTheTasksForNowAndReloads()
        {
            // Depends on the server data: the task window runs from 00:02 to 23:59 and has two
            // logs.
            Assert.Contains("00:02 - 23:59 (Logs: 2)", Ui.Text);
            Assert.Contains("Last update:", Ui.Text);
            // The first menu entry on the task list reloads it; the reload is reported by two
            // notices and leaves no dialog open.
            Ui.Do("menu 1");
            Ui.WaitForNotice("* Loading: Requesting data...");
            Ui.WaitForNotice("* Loading done");
            Ui.WaitFor("STORE-101 - Current Tasks");
            Assert.Null(Ui.Screen.DialogText);
        }

        [Fact]
        public void FoodItemsAreMeasuredWithTheProbeEmptiedExplainedSavedAndCompleted()
        {
            Ui.Tap("Cold Holding Unit");
            Ui.WaitFor("Progress: 0 of 3");
            // Opening the log is enough to set its server status to INPROGRESS, before any reading
            // is taken.
            Assert.Equal("INPROGRESS", (string)ServerLog(9001)["status"]);

            Ui.Tap("Chicken salad");
            // The reading appears without any input; the test only accepts it.
            Ui.WaitFor("3.4°C");
            Ui.Tap("(Accept)");
            Ui.WaitFor("Progress: 1 of 3");
            Assert.Contains("Chicken salad (#1) | 3.4°C", Ui.Text);

            // Off standard: a frozen item read at 3.4 °C opens the corrective actions.
            Ui.Tap("Ice cream");
            Ui.WaitFor("3.4°C");
            Ui.Tap("(Accept)");
            Ui.WaitFor("OFF-STANDARD");
            Assert.Contains("has been in the danger zone too long", Ui.Text);
            Ui.Tap("Choose reason");
            Ui.WaitFor("Restock");
            Ui.Do("Restock");
            Ui.Tap("(Confirm)");
            Ui.WaitFor("Progress: 2 of 3");
            // Tapping the "] R" text reopens the reason-code list, and "1" closes it.
            Ui.Tap("] R");
            Ui.WaitFor("OFF-STANDARD REASON CODES");
            Ui.Do("1");

            // Empty: the row's icon toggles it; the EMPTY caption empties all not measured.
            int soupIcon = Ui.Num("Soup (#2)") + 1;
            Ui.Do("tap " + soupIcon);
            Ui.WaitFor("All items done");
            Ui.Do("tap " + soupIcon);
            Ui.WaitFor("Progress: 2 of 3");
            // "All not measured" affects only Soup, because the other two items already have
            // readings.
            Ui.Tap("EMPTY");
            Ui.WaitFor("Make entries empty?");
            Ui.Do("All not measured");
            Ui.WaitFor("All items done");

            Ui.Tap("(Save)");
            Ui.WaitFor("(Save) (disabled)");
            // Read back from the server: 701 keeps the accepted 3.4, 702 keeps RESTOCKED as its
            // reading status, and 703 is EMPTY. The final 3 is the decimal precision of the
            // comparison.
            var saved = ServerEntries(9001);
            Assert.Equal(3.4, (double)saved.Single(e => (int)e["menuItem"] == 701)["readings"][0]["usrTemperature"], 3);
            Assert.Equal("RESTOCKED", (string)saved.Single(e => (int)e["menuItem"] == 702)["readings"][0]["status"]);
            Assert.Equal("EMPTY", (string)saved.Single(e => (int)e["menuItem"] == 703)["readings"][0]["status"]);

            Ui.Tap("(Complete)");
            Ui.WaitFor("STORE-101 - Current Tasks");
            Assert.Equal("COMPLETE", (string)ServerLog(9001)["status"]);
            // After completing, the task list shows the check image for this log.
            Ui.WaitFor("t2_check_64.png");
        }

        [Fact]
        public void EquipmentTemperaturesAreTypedAndABadNumberIsRefused()
        {
            Ui.Tap("Automated Equipment");
            Ui.WaitFor("Walk-in cooler");
            // As with the food log, opening it sets log 9002 to INPROGRESS.
            Assert.Equal("INPROGRESS", (string)ServerLog(9002)["status"]);
            Ui.Tap("Walk-in cooler");
            Ui.WaitFor("Expected: 0.0°C to 5.0°C");
            // Text that is not a number is refused with a notice quoting the input. The row must
            // be tapped again before a new value is typed.
            Ui.Do("abc");
            Ui.WaitForNotice("* Invalid number: [abc]");
            Ui.Tap("Walk-in cooler");
            Ui.Do("3");
            Ui.WaitFor("3.0°C");
            Ui.Tap("Freezer");
            Ui.Do("-4");
            Ui.WaitFor("OFF-STANDARD");
            // Confirm accepts the proposed action without choosing a reason, and that finishes the
            // log.
            Ui.Tap("(Confirm)");
            Ui.WaitFor("All items done");
            Ui.Tap("(Save)");
            Ui.WaitFor("(Save) (disabled)");
            // Entry 8201 has to be the walk-in cooler's entry, because it stores the 3.0 typed for
            // that row.
            Assert.Equal(3.0, (double)ServerEntries(9002).Single(e => (int)e["id"] == 8201)["readings"][0]["usrTemperature"], 3);
        }

        [Fact]
        public void ALockedLogIsEditedAfterAskingAndAnIncompleteLogAsksBeforeExit()
        {
            Ui.Tap("Cold Holding Unit");
            Ui.WaitFor("Progress: 0 of 3");
            // Back asks before leaving an open log. Answer 2 stays and changes nothing; the menu's
            // "Exit log" asks the same question, and answer 1 leaves.
            Ui.Do("back");
            Ui.WaitFor("Are you sure you want to abort the temperature log?");
            Ui.Do("2");
            Assert.Contains("Progress: 0 of 3", Ui.Text);
            Ui.Do("menu 1");
            Ui.Do("Exit log");
            Ui.WaitFor("Are you sure you want to abort the temperature log?");
            Ui.Do("1");
            Ui.WaitFor("STORE-101 - Current Tasks");

            // A completed log opens locked; editing it marks it in progress again.
            Ui.Tap("Cold Holding Unit");
            Ui.WaitFor("Progress: 0 of 3");
            Ui.Tap("EMPTY");
            Ui.Do("All not measured");
            Ui.Tap("(Complete)");
            Ui.WaitFor("t2_check_64.png");
            Ui.Tap("Cold Holding Unit");
            Ui.WaitFor("All items done");
            // On the completed log, the Soup icon is refused with a notice instead of toggling,
            // until "Edit locked log" is chosen from the menu.
            Ui.Do("tap " + (Ui.Num("Soup (#2)") + 1));
            Ui.WaitForNotice("* Locked log; Use Menu / Edit locked log");
            Ui.Do("menu 1");
            Ui.Do("Edit locked log");
            Ui.WaitForNotice("* You can edit the log now");
            // Unlocking sets the server status back to INPROGRESS.
            Assert.Equal("INPROGRESS", (string)ServerLog(9001)["status"]);
        }
    }
}
