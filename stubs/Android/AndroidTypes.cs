// Stand-in for Mono.Android: the Android types that the app's Droid head calls, with no device
// behind them. The package's name and version come from the AndroidManifest.xml that the app's
// assembly embeds, else from the assembly itself.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Android.Content.Context
    {
        public Activity()
        {
            // Each new activity becomes Application.Context here, whereas on Android that property
            // gives the application's context, not an activity.
            Application.Context = this;
        }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }

    public static class Application
    {
        public static Android.Content.Context Context { get; internal set; } = new Android.Content.Context();
    }
}

namespace Android.Content
{
    public class Context
    {
        private XElement m_manifest;

        public string PackageName
        {
            get { return (string)Manifest?.Attribute("package") ?? GetType().Assembly.GetName().Name; }
        }

        public Android.Content.PM.PackageManager PackageManager
        {
            get { return new Android.Content.PM.PackageManager(this); }
        }

        internal string VersionName
        {
            get
            {
                XNamespace android = "http://schemas.android.com/apk/res/android";
                return (string)Manifest?.Attribute(android + "versionName")
                    ?? GetType().Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
                    ?? GetType().Assembly.GetName().Version.ToString();
            }
        }

        /// <summary>
        /// The AndroidManifest.xml embedded in the assembly of this context's class, if any.
        /// </summary>
        private XElement Manifest
        {
            get
            {
                if (m_manifest == null)
                {
                    Assembly assembly = GetType().Assembly;
                    string name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("AndroidManifest.xml", StringComparison.OrdinalIgnoreCase));
                    if (name != null)
                    {
                        using (Stream stream = assembly.GetManifestResourceStream(name))
                            m_manifest = XDocument.Load(stream).Root;
                    }
                }
                return m_manifest;
            }
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public class PackageInfo
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager
    {
        private readonly Context m_context;

        internal PackageManager(Context context)
        {
            m_context = context;
        }

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            // packageName and flags are ignored, so any name gets this context's version; Android
            // throws PackageManager.NameNotFoundException for a package that is not installed.
            return new PackageInfo { VersionName = m_context.VersionName };
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Build
    {
        /// <summary>
        /// The build fingerprint of the console "device".
        /// </summary>
        public static string Fingerprint { get; } = "console/stand-in/" + Environment.OSVersion.VersionString;
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
