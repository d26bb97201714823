// Stand-in for the Android device that runs the app: it sets up the simulated Bluetooth stack,
// creates the activity marked MainLauncher, calls OnCreate on the UI thread as Android does, and
// runs the console screen on standard input and output.
// Usage: AndroidHost [ble-devices.json]
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    public static class Program
    {
        /// <summary>
        /// The app's launcher activity, created and started on the screen's UI thread.
        /// </summary>
        public static FormsAppCompatActivity Launch(ConsoleScreen screen)
        {
            Type launcher = typeof(ValvoTec.Droid.MainActivity).Assembly.GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            return screen.Invoke(() =>
            {
                var activity = (FormsAppCompatActivity)Activator.CreateInstance(launcher);
                activity.Create(null);
                return activity;
            });
        }

        public static int Main(string[] args)
        {
            var screen = new ConsoleScreen(Console.Out);
            Ble.SimulatedBle.Setup(args.Length > 0 ? args[0] : null);
            Launch(screen);
            screen.Run(Console.In);
            return 0;
        }
    }
}
