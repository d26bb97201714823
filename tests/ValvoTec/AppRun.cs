/*
 * Drives one app session for the UI tests. Start takes a new Ble from Bt.Setup, passes the
 * StandInServer address to the app through an environment variable, and can delete and reload the
 * saved settings so the app starts like a fresh install. It then launches the app on Ui.Screen,
 * answers the location-permission dialog if one is shown, and ends once "(Login)" appears. SignIn
 * fills both fields and taps Login, so it needs Start to have run first. Start can run again on
 * the same instance to restart the app, and Dispose releases the server.
 */
using System;
using System.IO;
using System.Threading;
using EldeLio.AppUtils;
using Servers;
using Xunit;

namespace Tests.ValvoTec
{
    /// <summary>
    /// Starts the app as the device does, against its own server stand-in (fresh data) and the
    /// simulated Bluetooth stack.
    /// </summary>
    public class AppRun : IDisposable
    {
        /// <summary>
        /// Created with the instance, so each AppRun owns its own server, and Dispose is what stops
        /// it.
        /// </summary>
        public StandInServer Server { get; } = new StandInServer(0, Path.Combine(AppContext.BaseDirectory, "standin-data.json"));
        public Ble.SimulatedCentral Ble { get; private set; }

        /// <summary>
        /// Starts the app; forgetSettings starts it as a fresh install.
        /// </summary>
        public void Start(bool forgetSettings = true, bool allowLocation = true)
        {
            Ble = Bt.Setup();
            // Set before Launch, so the variable is already in place when the app starts.
            Environment.SetEnvironmentVariable("VALVOTEC_OBNOLIA2_URL", Server.BaseUrl.TrimEnd('/'));
            if (forgetSettings)
            {
                string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ValvoTec", "settings.json");
                if (File.Exists(file))
                    File.Delete(file);
                // Reloading after the delete makes AppCache.Settings match the missing file
                // instead of keeping values read earlier in the process.
                AppCache.LoadSettings();
            }
            AndroidHost.Program.Launch(Ui.Screen);
            Ui.Screen.WaitIdle();
            // DialogText can be null when no dialog is shown; the ?? keeps Contains from being
            // called on null.
            if ((Ui.Screen.DialogText ?? "").Contains("Missing location permission"))
            {
                Ui.Do("1");
                Ui.WaitFor("Allow the app to use Location?");
                // Option 1 grants the permission and option 2 refuses it, chosen by allowLocation.
                Ui.Do(allowLocation ? "1" : "2");
            }
            // Both branches end on the login page, so callers can call SignIn right after Start.
            Ui.WaitFor("(Login)");
        }

        public void SignIn(string user, string password)
        {
            Ui.Do("type " + Ui.Num("Enter user name") + " " + user);
            Ui.Do("type " + Ui.Num("Enter password") + " " + password);
            Ui.Tap("(Login)");
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
