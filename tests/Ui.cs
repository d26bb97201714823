using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives pages on the console screen as a user would: commands in, screen text out.
    /// </summary>
    public static class Ui
    {
        private static readonly object s_lock = new object();
        private static ConsoleScreen s_screen;
        private static TextWriter s_writer;
        private static int s_noticesFrom;

        public static StringWriter Log { get; } = new StringWriter();

        public static ConsoleScreen Screen
        {
            get
            {
                lock (s_lock)
                {
                    if (s_screen == null)
                    {
                        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "valvotec-tests-" + Environment.ProcessId));
                        s_writer = TextWriter.Synchronized(Log);
                        s_screen = new ConsoleScreen(s_writer);
                        s_screen.Invoke(() =>
                        {
                            var activity = new Android.App.Activity();
                            Forms.Init(activity, null);
                            Acr.UserDialogs.UserDialogs.Init(activity);
                        });
                    }
                    return s_screen;
                }
            }
        }

        public static T Open<T>(T page) where T : Page
        {
            Screen.Invoke(() => Screen.Load(new Application { MainPage = new NavigationPage(page) }));
            Screen.WaitIdle();
            return page;
        }

        /// <summary>
        /// Enters the line and returns once the screen has taken it.
        /// </summary>
        public static void Do(string line)
        {
            s_noticesFrom = Written().Length;
            Screen.Invoke(() => Screen.Enter(line));
            Screen.WaitIdle();
        }

        private static string Written()
        {
            // The synchronized writer locks itself while it writes.
            lock (s_writer)
                return Log.ToString();
        }

        public static string Text
        {
            get { return Screen.Render(); }
        }

        /// <summary>
        /// The number the screen gives the first line that holds the text, once it shows.
        /// </summary>
        public static int Num(string text)
        {
            string screen = null, line = null;
            SpinWait.SpinUntil(() => (line = (screen = Text).Split('\n').FirstOrDefault(l => l.Contains(text) && Regex.IsMatch(l, @"^\s*\[\d+\]"))) != null, 10000);
            Assert.True(line != null, "No numbered '" + text + "' on\n" + screen);
            return int.Parse(Regex.Match(line, @"\[(\d+)\]").Groups[1].Value);
        }

        public static void Tap(string text)
        {
            Do("tap " + Num(text));
        }

        /// <summary>
        /// Waits until the page or the waiting dialog shows the text.
        /// </summary>
        public static void WaitFor(string text, int timeoutMs = 10000)
        {
            if (!SpinWait.SpinUntil(() => Text.Contains(text) || (Screen.DialogText ?? "").Contains(text), timeoutMs))
                Assert.Fail("'" + text + "' not shown; screen:\n" + Text + "\ndialog:\n" + Screen.DialogText);
        }

        /// <summary>
        /// Waits until a notice with the text is written after the last command.
        /// </summary>
        public static void WaitForNotice(string text, int timeoutMs = 10000)
        {
            if (!SpinWait.SpinUntil(() => Written().IndexOf(text, s_noticesFrom, StringComparison.Ordinal) >= 0, timeoutMs))
                Assert.Fail("'" + text + "' not written since the last command; screen:\n" + Text);
        }
    }
}

namespace Tests
{
    /// <summary>
    /// The simulated Bluetooth stack with the devices of its data file, fresh for each test and
    /// running twenty times faster.
    /// </summary>
    public static class Bt
    {
        public static Ble.SimulatedCentral Setup()
        {
            Assert.NotNull(Ui.Screen);
            var central = Ble.SimulatedBle.Setup(System.IO.Path.Combine(AppContext.BaseDirectory, "ble-devices.json"));
            central.TimeScale = 0.05;
            return central;
        }
    }
}
