using System;
using System.IO;
using Newtonsoft.Json;

namespace EldeLio.AppUtils
{
    /// <summary>
    /// Holds the app's settings and keeps them in a JSON file in the app's local data folder, so
    /// they survive a restart.
    /// </summary>
    public static class AppCache
    {
        public static AppSettings Settings { get; private set; } = new AppSettings();

        private static string SettingsFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ValvoTec", "settings.json"); }
        }

        /// <summary>
        /// A missing or unreadable file gives the defaults.
        /// </summary>
        public static void LoadSettings()
        {
            AppSettings settings = null;
            try
            {
                if (File.Exists(SettingsFile))
                    settings = JsonConvert.DeserializeObject<AppSettings>(File.ReadAllText(SettingsFile));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Settings not read: " + ex.Message);
            }
            Settings = settings ?? new AppSettings();
        }

        public static void SaveSettings()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
            File.WriteAllText(SettingsFile, JsonConvert.SerializeObject(Settings, Formatting.Indented));
        }

        /// <summary>
        /// Keeps the probe last used and the unit it was read in for the next reading.
        /// </summary>
        public static void PersistProbeState(long probeAddress, int batteryLevel, bool viewCelsius)
        {
            Settings.LastUsedProbe = probeAddress;
            Settings.UseCelsius = viewCelsius;
            SaveSettings();
        }
    }
}
