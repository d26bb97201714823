// Stand-in for Xamarin.Forms.Platform.Android: the activity base class and Forms.Init, with the
// console screen in place of the Android renderers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Shows the application's main page on the console screen.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            ConsoleScreen.Current.Load(application);
        }

        /// <summary>
        /// Called by the host, as Android does, on the UI thread.
        /// </summary>
        public void Create(global::Android.OS.Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }
    }

    internal class ConsolePlatformServices : IPlatformServices
    {
        private static readonly HttpClient s_http = new HttpClient();

        public bool IsInvokeRequired
        {
            get { return !ConsoleScreen.Current.IsUiThread; }
        }

        public string RuntimePlatform
        {
            get { return Device.Android; }
        }

        public OSAppTheme RequestedTheme
        {
            // The theme is always Light here, whatever the system setting, while Android reports
            // the device's current theme.
            get { return OSAppTheme.Light; }
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            ConsoleScreen.Current.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new ConsoleTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            return string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
            case NamedSize.Micro: return 10;
            case NamedSize.Small: case NamedSize.Caption: return 12;
            case NamedSize.Medium: case NamedSize.Subtitle: return 16;
            case NamedSize.Large: return 20;
            case NamedSize.Header: return 18;
            case NamedSize.Title: return 22;
            default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            // Every name gives Color.Default here, while Android resolves its known system color
            // names.
            return Color.Default;
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return s_http.GetStreamAsync(uri, cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            // This throws where Android returns the app's isolated storage, so any code that
            // stores files through Forms fails on the console screen.
            throw new NotSupportedException("No isolated storage on the console screen");
        }

        public void OpenUriAction(Uri uri)
        {
            // The URI is only printed, while Android opens it in another app.
            ConsoleScreen.Current.Notice("Open " + uri);
        }

        /// <summary>
        /// Running timers are kept here: a timer nothing refers to may be collected and stop.
        /// </summary>
        private readonly HashSet<Timer> m_timers = new HashSet<Timer>();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => ConsoleScreen.Current.Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                {
                    lock (m_timers)
                        m_timers.Remove(timer);
                    timer.Dispose();
                }
            }), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            lock (m_timers)
                m_timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
            ConsoleScreen.Current.Quit();
        }

        /// <summary>
        /// A rough size from the text and font, as a renderer would measure it.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double font = (view as Label)?.FontSize ?? (view as Button)?.FontSize ?? (view as Entry)?.FontSize ?? 14;
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text;
            // This is an estimate from the character count and font size, not a measurement of a
            // native view. For example, "Save" at font size 14 gives 4 × 14 × 0.6 = 33.6 wide and
            // 19.6 high.
            var size = text == null ? new Size(40, 40) : new Size(Math.Max(text.Length, 1) * font * 0.6, font * 1.4);
            if (view is Entry)
                size.Width = Math.Max(size.Width, 200);
            return new SizeRequest(size);
        }
    }

    internal class ConsoleTicker : Ticker
    {
        private Timer m_timer;

        protected override void EnableTimer()
        {
            // This ticks on a fixed 16 ms timer, not in step with the device's frames.
            m_timer = new Timer(_ => ConsoleScreen.Current.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            m_timer?.Dispose();
            m_timer = null;
        }
    }

    internal class ConsoleDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize
        {
            // The screen size and scale are fixed, whatever console the code runs on.
            get { return new Size(1080, 1920); }
        }

        public override Size ScaledScreenSize
        {
            get { return new Size(360, 640); }
        }

        public override double ScalingFactor
        {
            get { return 3; }
        }
    }

    internal class ConsoleSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            // The dictionary is empty, so styles that refer to the system styles under
            // Device.Styles find nothing here, unlike on Android.
            return new ResourceDictionary();
        }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Sets up Xamarin.Forms for the console screen: platform services, device info and the
        /// system resources that Application needs.
        /// </summary>
        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            if (IsInitialized)
                return;
            Device.PlatformServices = new Platform.Android.ConsolePlatformServices();
            Device.Info = new Platform.Android.ConsoleDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new List<string>());
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.ConsoleSystemResources>();
            IsInitialized = true;
        }
    }
}
