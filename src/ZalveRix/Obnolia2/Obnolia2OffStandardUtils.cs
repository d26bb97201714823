/*
 * Answers lookups over two lists of temperature log entries, matching entries by menu item and
 * tray and skipping entries that have no readings. The constructor stores both lists as given;
 * either may be null, which reads as no data.
 */
using System.Collections.Generic;

namespace ZalveRix.Obnolia2
{
	public class Obnolia2OffStandardUtils
	{
		private List<Obnolia2TemperatureLogEntry> PreviousLogEntries { get; set; }

		private List<Obnolia2TemperatureLogEntry> OffStandardTooCold { get; set; }

		public Obnolia2OffStandardUtils(
			List<Obnolia2TemperatureLogEntry> prevEntries,
			List<Obnolia2TemperatureLogEntry> tooCold)
		{
			PreviousLogEntries = prevEntries;
			OffStandardTooCold = tooCold;
		}

		/// <summary>
		/// The first match in list order wins, and only its first reading counts: -1 for too cold,
		/// +1 for too hot, 0 otherwise. When nothing matches, the result is int.MaxValue, which
		/// GetDefaultOffStandardAction, treating only 0 as on standard, would take as off standard.
		/// </summary>
		public int GetPreviousReadingThermalCode(long menuItem, int tray)
		{
			int thermalState = int.MaxValue; // Unknown
			
			if (PreviousLogEntries == null)
			{
				return thermalState;
			}
			
			foreach (Obnolia2TemperatureLogEntry readingItem in PreviousLogEntries)
			{
				if (readingItem.menuItem == menuItem && readingItem.tray == tray && readingItem.HasReading())
				{
					thermalState = readingItem.readings[0].GetThermalStateCode();
					break;
				}
			}

			return thermalState;
		}

		/// <summary>
		/// True as soon as any entry matches with at least one reading; a null list gives false.
		/// </summary>
		public bool IsAnyTooCold(long menuItem, int tray)
		{
			if (OffStandardTooCold == null)
			{
				return false;
			}

			foreach (Obnolia2TemperatureLogEntry readingItem in OffStandardTooCold)
			{
				if (readingItem.menuItem == menuItem && readingItem.tray == tray && readingItem.HasReading())
				{
					return true;
				}
			}
			
			return false;
		}
	}
}
