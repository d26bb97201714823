using System.Collections.Generic;

namespace ZalveRix.Obnolia2
{
    /// <summary>
    /// One line of a temperature log, for a menu item or for equipment.
    /// </summary>
    public interface IObnolia2LogEntry
    {
        List<Obnolia2TemperatureReading> readings { get; set; }
        int GetTray();
        bool HasReading();
        bool IsEmpty();
        bool IsAutomated();
        void ToggleEmpty();
        void SetEmpty();
        void SetTemperature(float temperature, bool isCelsius, int statusActionCode, int thermalStateCode);
    }
}
