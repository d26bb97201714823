using System.Collections.Generic;

namespace EldeLio.Utils
{
    /// <summary>
    /// Translation table: M(key, default) gives the loaded text for the key, or the default
    /// (English) text when the key has none.
    /// </summary>
    public static class Xlt
    {
        private static readonly Dictionary<string, string> m_entries = new Dictionary<string, string>();
        private static readonly object m_lock = new object();

        /// <summary>
        /// When set, each key that has no entry is written to the debug output.
        /// </summary>
        public static bool SignalErrors { get; set; }

        public static void Initialize()
        {
            lock (m_lock)
                m_entries.Clear();
        }

        public static void AddEntry(string key, string value)
        {
            lock (m_lock)
                m_entries[key] = value;
        }

        public static string M(string key, string defaultText)
        {
            string text;
            lock (m_lock)
            {
                if (key != null && m_entries.TryGetValue(key, out text))
                    return text;
            }
            if (SignalErrors)
                System.Diagnostics.Debug.WriteLine("Xlt: no entry for " + key);
            return defaultText;
        }
    }
}
