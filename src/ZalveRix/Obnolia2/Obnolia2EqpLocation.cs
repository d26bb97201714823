namespace ZalveRix.Obnolia2
{
    /// <summary>
    /// Obnolia2 EquipmentLocation
    /// </summary>
    public class Obnolia2EqpLocation
    {
        /// <summary>
        /// Sent as the plain locationEquipment id in Obnolia2EqpTemperatureLogEntryForSending.
        /// </summary>
        public long id { get; set; }
        public long equipment { get; set; }
        public Obnolia2EqpZone zone { get; set; }
        /// <summary>
        /// Unique IR serial number
        /// </summary>
        public string serialNumber { get; set; }
        /// <summary>
        /// Calibration set for leading relative to the baseline reading
        /// </summary>
        public Obnolia2EqpLookCalibrationSet lookCalibrationSet { get; set; }
        /// <summary>
        /// Temperature reading form IR serial number if equipment has automated temp reading
        /// </summary>
        public bool automatedTempReading { get; set; }
        /// <summary>
        /// Used only if automatedTempReading is True
        /// </summary>
        public string automatedTempReadingId { get; set; }
    }
}
