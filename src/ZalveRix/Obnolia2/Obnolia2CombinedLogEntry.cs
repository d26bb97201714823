/*
 * Pairs a temperature log entry with a menu item; both properties start null.
 */
namespace ZalveRix.Obnolia2
{
	public class Obnolia2CombinedLogEntry
	{
		public Obnolia2TemperatureLogEntry LogEntry { get; set; }

		public Obnolia2LookMenuItem LookMenuItem { get; set; }
	}
}
