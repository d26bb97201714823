/*
 * Models an equipment temperature log entry as received and edits its readings. After SetEmpty or
 * SetTemperature, exactly one reading remains, at index 0. The helper methods read from the nested
 * location equipment and return empty text or false when it is missing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalveRix.Obnolia2
{
    /// <summary>
    /// Obnolia2 temperature reading log entry for what to receive.
    /// Equipment and non-automated
    /// Post for equipment with nonautomatedTempReading of true
    /// </summary>
    public class Obnolia2EqpTemperatureLogEntry : IObnolia2LogEntry
    {
        [JsonProperty("@class")]
        public string className { get; set; }
        public long id { get; set; }
        public Obnolia2AuditProps auditProps { get; set; }
        public List<Obnolia2TemperatureReading> readings { get; set; }
        public Obnolia2EqpLocation locationEquipment { get; set; }
        public int actionItemCount { get; set; }

        public Obnolia2EqpTemperatureLogEntry()
            : base()
        {
            className = "frameworks.log.data.EquipmentTemperatureLogEntry";
            readings = new List<Obnolia2TemperatureReading>();
        }

        public string GetAutomatedTempReadingId()
        {
            if (locationEquipment == null)
            {
                return string.Empty;
            }
            return locationEquipment.automatedTempReadingId ?? string.Empty;
        }

        public string GetAlternateName()
        {
            if (locationEquipment == null)
            {
                return string.Empty;
            }
            return locationEquipment.serialNumber ?? string.Empty;
        }

        /// <summary>
        /// Always -1 for this entry type.
        /// </summary>
        public int GetTray()
        {
            return -1;
        }

        public bool IsAutomated()
        {
            if (locationEquipment == null)
            {
                return false;
            }
            return locationEquipment.automatedTempReading;
        }

        public bool HasReading()
        {
            // A null list makes the lifted comparison false, so this never throws.
            return readings?.Count > 0;
        }

        public bool IsEmpty()
        {
            // Only the first reading is checked, and with no readings at all the entry counts as
            // not empty.
            if (readings == null || readings.Count == 0)
            {
                return false;
            }
            return readings[0].IsEmpty();
        }

        /// <summary>
        /// Example: with no readings IsEmpty is false, so the toggle adds the placeholder reading,
        /// and a second toggle then clears the list.
        /// </summary>
        public void ToggleEmpty()
        {
            if (IsEmpty())
            {
                ClearReadings();
            }
            else
            {
                SetEmpty();
            }
        }

        public void ClearReadings()
        {
            readings.Clear();
        }

        public void SetEmpty()
        {
            if (readings == null)
            {
                readings = new List<Obnolia2TemperatureReading>();
            }
            readings.Clear();
            // The placeholder reading uses status code 0, thermal state OK and a temperature of 0
            // in centigrade.
            readings.Add(new Obnolia2TemperatureReading()
            {
                readingIdx = 0,
                status = Obnolia2TemperatureReading.GetStatusText(0),
                thermalState = "OK",
                usrTemperature = 0,
                usrTemperatureScale = "CENTIGRADE",
            });
        }

        public void SetTemperature(float temperature, bool isCelsius, int statusActionCode, int thermalStateCode)
        {
            if (readings == null)
            {
                readings = new List<Obnolia2TemperatureReading>();
            }
            // Any earlier readings are dropped, so a new temperature replaces the old one instead
            // of adding to it.
            readings.Clear();
            readings.Add(new Obnolia2TemperatureReading()
            {
                readingIdx = 0,
                status = Obnolia2TemperatureReading.GetStatusText(statusActionCode),
                thermalState = Obnolia2TemperatureReading.GetThermalStateText(thermalStateCode),
                usrTemperature = temperature,
                usrTemperatureScale = Obnolia2TemperatureReading.GetTemperatureUnitText(isCelsius),
            });
        }
    }
}
