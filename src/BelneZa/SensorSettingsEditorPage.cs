using System;
using EldeLio.HbUtils;
using Xamarin.Forms;

namespace BelneZa
{
    public class SensorSettingsEditorPage : ContentPage
    {
        /// <summary>
        /// Result of a sensor settings editor: whether it was accepted, and the settings.
        /// </summary>
        public class ConfigReadEventArgs : EventArgs
        {
            public bool Success { get; private set; }
            public HBTempSettings Settings { get; private set; }

            public ConfigReadEventArgs(bool success, HBTempSettings settings)
            {
                Success = success;
                Settings = settings;
            }
        }
    }
}
