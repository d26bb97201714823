/*
 * Builds the outgoing form of an equipment temperature log entry by copying the received entry
 * field by field, with the nested location equipment reduced to its id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalveRix.Obnolia2
{
    /// <summary>
    /// Obnolia2 temperature reading log entry for what to send
    /// </summary>
    public class Obnolia2EqpTemperatureLogEntryForSending
    {
        [JsonProperty("@class")]
        public string className { get; set; }
        public long id { get; set; }
        public Obnolia2AuditProps auditProps { get; set; }
        public List<Obnolia2TemperatureReading> readings { get; set; }
        public long locationEquipment { get; set; }
        public int actionItemCount { get; set; }

        public Obnolia2EqpTemperatureLogEntryForSending(Obnolia2EqpTemperatureLogEntry org)
        {
            className = "frameworks.log.data.EquipmentTemperatureLogEntry";
            id = org.id;
            auditProps = org.auditProps;
            // The same list instance is shared, so later edits to the source readings show here
            // too.
            readings = org.readings;
            // A missing location equipment is sent as 0.
            locationEquipment = org.locationEquipment?.id ?? 0;
            actionItemCount = org.actionItemCount;
        }
    }
}
