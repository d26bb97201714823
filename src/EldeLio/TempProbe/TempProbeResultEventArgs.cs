/*
 * Hands a probe page's outcome to event handlers as one immutable object. The constructor sets
 * every value once, and the private setters keep handlers from changing what the page reported.
 */
using System;
using EldeLio.Models.RptObjects;

namespace EldeLio.TempProbe
{
    /// <summary>
    /// Outcome of a probe page: the reading in °C, where it came from and the unit shown.
    /// </summary>
    public class TempProbeResultEventArgs : EventArgs
    {
        public enum EProbeResult
        {
            Accepted,
            Empty,
            Cancelled
        }

        /// <summary>
        /// Despite its name, this holds the whole outcome, which can also be Empty or Cancelled.
        /// Test its value rather than treating it as a flag.
        /// </summary>
        public EProbeResult Accepted { get; private set; }
        public float Temperature { get; private set; }
        public SPSampleTemperature.ESampleSourceType Source { get; private set; }
        public long ProbeAddress { get; private set; }
        public int BatteryLevel { get; private set; }
        public bool ViewCelsius { get; private set; }

        public TempProbeResultEventArgs(EProbeResult accepted, float temperatureCelsius, SPSampleTemperature.ESampleSourceType source, long probeAddress, int battery, bool viewCelsius)
        {
            Accepted = accepted;
            // The reading stays in °C whatever unit was on screen; ViewCelsius only records that
            // choice for labels.
            Temperature = temperatureCelsius;
            Source = source;
            ProbeAddress = probeAddress;
            BatteryLevel = battery;
            ViewCelsius = viewCelsius;
        }
    }
}
