/*
 * Each bound is kept in both scales, and neither value is computed from the other here.
 */
namespace ZalveRix.Obnolia2
{
    // Used for holding and danger temperature
    public class Obnolia2HoldingProfileTemperature
    {
        public double minTemperatureF { get; set; }
        public double maxTemperatureF { get; set; }
        public double minTemperatureC { get; set; }
		public double maxTemperatureC { get; set; }
	}
}
