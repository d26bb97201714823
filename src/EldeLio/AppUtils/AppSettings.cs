using System.Collections.Generic;
using EldeLio.HbUtils;
using EldeLio.Models.AdminObjects;
using EldeLio.TempProbe;

namespace EldeLio.AppUtils
{
    /// <summary>
    /// The app's settings, saved as JSON by AppCache.
    /// </summary>
    public class AppSettings
    {
        public bool FirstRun { get; set; } = true;
        public ELanguage LanguageCode { get; set; } = ELanguage.English;
        public bool RememberMe { get; set; }
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// Stored encrypted by the login page.
        /// </summary>
        public string Password { get; set; } = string.Empty;
        public double UiScale { get; set; } = 1.0;
        public bool UseCelsius { get; set; } = true;
        public bool TempUnitsChanged { get; set; }
        public ETempProbeType ProbeType { get; set; } = ETempProbeType.SafeTempsKTypeAdvert;
        public long LastUsedProbe { get; set; }
        /// <summary>
        /// This device's own 6-byte address, sent in upload headers.
        /// </summary>
        public long LocalAddress { get; set; }
        /// <summary>
        /// The Wi-Fi settings last sent to a gateway.
        /// </summary>
        public WaspFullSettings BtWaspFullSettings { get; set; } = new WaspFullSettings();
        public Dictionary<string, string> CustomSettings { get; set; } = new Dictionary<string, string>();

        public string GetCustomSettings(string key, string defaultValue)
        {
            string value;
            return CustomSettings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public void SetCustomSetting(string key, string value)
        {
            CustomSettings[key] = value;
        }
    }
}
