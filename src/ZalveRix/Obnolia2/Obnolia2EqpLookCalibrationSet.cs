/*
 * Pairs a calibration set's numeric id with its name, both plain properties.
 */
namespace ZalveRix.Obnolia2
{
    /// <summary>
    /// Obnolia2 EqpLookCalibrationSet
    /// </summary>
    public class Obnolia2EqpLookCalibrationSet
    {
        public long id { get; set; }
        public string name { get; set; }
    }
}
