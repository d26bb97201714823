/*
 * Helpers for a task and temperature-logging client: they convert between millisecond timestamps
 * and local or UTC DateTime, pick the tasks whose time window contains now, map numeric task types
 * and unit keys to display names, and look up location codes and listed equipment by id. They also
 * join temperature log entries with their menu items into sorted combined entries, sort equipment
 * log entries by zone, and grade a temperature against an item's holding range. Every method is
 * static and works only on its arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldeLio.Utils;
using static EldeLio.Utils.TemperatureUtils;

namespace ZalveRix.Obnolia2
{
    public static class Obnolia2Common
    {
        public static DateTime Obnolia2MillisToTime(long millis)
        {
            // Integer division drops the sub-second part, so 1500 ms and 1999 ms both become
            // second 1.
            uint secsSinceEpoch = (uint)(millis / 1000);
            return Epoch.EpochToUTC(secsSinceEpoch);
        }

        public static DateTime Obnolia2MillisToLocalTime(long millis)
        {
            uint secsSinceEpoch = (uint)(millis / 1000);
            return Epoch.EpochToUTC(secsSinceEpoch).ToLocalTime();
        }

        /// <summary>
        /// The time is converted to UTC first, and the epoch value is scaled by 1000, so the result
        /// is always a multiple of 1000.
        /// </summary>
        public static long LocalTimeToObnolia2Millis(DateTime localTime)
        {
            return (long)Epoch.UTCToEpoch(localTime.ToUniversalTime()) * 1000;
        }

       

        /// <summary>
        /// Only these three task type ids count as temperature checks; any other id returns false.
        /// </summary>
        public static bool IsLookTaskTemperatureCheck(int lookTask)
        {
            return lookTask == 3000              // Soup Well
                || lookTask == 3005              // Hot Holding Cabinet
                || lookTask == 3010;             // Cold Holding Unit
        }

        public static bool IsLookTaskEquipment(int lookTask)
        {
            return lookTask == 4000;            // Automated Equipment
        }


        /// <summary>
        /// Each task's timestamps are compared against now in the same millisecond scale. A null or
        /// empty input gives a new empty list, never null.
        /// </summary>
        public static List<Obnolia2Task> GetTasksToPerformNow(DateTime localTime, List<Obnolia2Task> allTasks)
		{
            long millisNow = Obnolia2Common.LocalTimeToObnolia2Millis(localTime);

            List<Obnolia2Task> tasksNow = new List<Obnolia2Task>();
            if (allTasks?.Count > 0)
			{
                foreach (var task in allTasks)
				{
                    // Both ends are inclusive, so a task whose due time equals now is still
                    // included.
                    if (millisNow >= task.scheduledDateTime && millisNow <= task.dueDateTime)
					{
                        tasksNow.Add(task);
					}
				}
			}

            return tasksNow;
		}

        public static string GetLogTimeLabel(DateTime time)
		{
            int hour = time.Hour;
            int mins = time.Minute;
            hour = hour % 24;
            // Only the hour and minute are copied into a fixed date, so the label shows just the
            // time in the current culture's short format, without seconds.
            var timeOfDay = new DateTime(2000, 1, 1, hour, mins, 0);
            
            return timeOfDay.ToShortTimeString();
        }

        /// <summary>
        /// Entries whose menuItem matches no item id are left out, so the result can be shorter
        /// than the input.
        /// </summary>
        public static List<Obnolia2CombinedLogEntry> GetCombinedTempLogEntries(
            List<Obnolia2TemperatureLogEntry> entries,
            List<Obnolia2LookMenuItem> lookItems)
		{
            List<Obnolia2CombinedLogEntry> combined = new List<Obnolia2CombinedLogEntry>();
            foreach (var entry in entries)
			{
                // If several items share the id, the first one in the list is used.
                var lookItem = lookItems.FirstOrDefault((a) => { return a.id == entry.menuItem; });
                if (lookItem != null)
				{
                    var combinedEntry = new Obnolia2CombinedLogEntry
                    {
                        LogEntry = entry,
                        LookMenuItem = lookItem
                    };
                    combined.Add(combinedEntry);
                }
			}

            // Sorting is by item name, ordinal and case-sensitive, then by tray. Any exception
            // from the comparison is caught and not rethrown, and the list is returned.
            try
            {
                combined.Sort((a, b) =>
                {
                    int comp = String.Compare(a.LookMenuItem.GetName(), b.LookMenuItem.GetName(), StringComparison.Ordinal);
                    if (comp == 0)
					{
                        comp = a.LogEntry.tray.CompareTo(b.LogEntry.tray);
					}
                    return comp;
                });
            }
            catch (Exception)
			{

			}
            return combined;
		}

        /// <summary>
        /// Returns the first equipment whose id matches, or null when the list is null or nothing
        /// matches.
        /// </summary>
        public static Obnolia2LookEquipmentListed FindMatchingLookEquipmentListed(
            List<Obnolia2LookEquipmentListed> lookEquipments, long equipmentId)
		{
            Obnolia2LookEquipmentListed result = null;
            if (lookEquipments != null)
			{
                foreach (var equipment in lookEquipments)
				{
                    if (equipmentId == equipment.id)
					{
                        result = equipment;
                        break;
					}
				}
			}
            return result;
		}

        public static string GetTaskName(int lookTaskId)
        {
            switch (lookTaskId)
            {
                case 3000:      return Xlt.M("UNIT_HHU", "Soup Well");
                case 3005:      return Xlt.M("UNIT_HHC", "Hot Holding Cabinet");
                case 3010:      return Xlt.M("UNIT_CHU", "Cold Holding Unit");
                case 4000:      return Xlt.M("UNIT_EQP", "Automated Equipment");
                // Any other id gets a generic label followed by the number, so 5000 ends in "
                // 5000".
                default:        return $"{Xlt.M("UNIT_TASK_TYPE", "Task type")} {lookTaskId}";
            }
        }

        public static string GetUnitDescription(string unitKey)
		{
            // The key is upper-cased, so "hhc" and "HHC" match the same case. A null key throws
            // here.
            switch(unitKey.ToUpper())
			{
                case "HHC": return GetTaskName(3005);
                case "HHU": return GetTaskName(3000);
                case "CHU": return GetTaskName(3010);
                case "FOH": return Xlt.M("UNIT_FOH", "Front of House");
                case "BOH": return Xlt.M("UNIT_BOH", "Back of House");
                default:    return $"{Xlt.M("UNIT_UNK", "Storage Unit")} {unitKey}";
            }
		}

        /// <summary>
        /// Returns null when no entry has the id. A matching entry with a null code gives ""
        /// instead.
        /// </summary>
        public static string LocIdToCode(List<Obnolia2LocationCode> list, int id)
		{
            var locationEntry = list.FirstOrDefault((a) => { return a.id == id; });
            string code = null;
            if (locationEntry != null)
			{
                code = (locationEntry.locationCd ?? "").Trim();
            }
            return code;  
		}

        public static int LocCodeToId(List<Obnolia2LocationCode> list, string code)
		{
            // Only the input code is trimmed and a null input becomes "", while stored codes are
            // compared as they are. The method returns 0 when nothing matches.
            var locationEntry = list.FirstOrDefault((a) => { return a.locationCd == (code ?? "").Trim(); });
            return locationEntry == null ? 0 : locationEntry.id;
        }

        /// <summary>
        /// Sorts in place and does nothing for a null list.
        /// </summary>
        public static void SortEquipmentList(List<Obnolia2EqpTemperatureLogEntry> equipmentList)
		{
            equipmentList?.Sort((a, b) =>
            {
                int result = 0;

                // A missing equipment or zone counts as zone 0.
                long zone1 = a.locationEquipment?.zone?.id ?? 0;
                long zone2 = b.locationEquipment?.zone?.id ?? 0;

                // Zone 1006 always sorts first, and the other zones follow in ascending id order.
                // For zones 5, 1006 and 0 the result is 1006, 0, 5.
                if (zone1 == zone2)
				{
                    result = 0;
				}
                else if (zone1 == 1006)
				{
                    result = -1;
				}
                else if (zone2 == 1006)
				{
                    result = 1;
				}
                else
				{
                    result = zone1.CompareTo(zone2);
				}

                return result;
            });
        }

        public static EThermalState GetHoldingThermalState(
            float temperatureC, 
            bool isCelsius, 
            IObnolia2LookItem lookItem)
		{
            // The Fahrenheit value is computed every time but is only used when isCelsius is
            // false.
            float tempF = TemperatureUtils.ToFahrenheit(temperatureC);
            EThermalState state;
            // The same flag is passed to the limit getters, so the reading and its bounds are
            // compared in one temperature scale.
            if (isCelsius)
			{
                state = TemperatureUtils.CheckTemperaturePass(
                    temperatureC,
                    lookItem.GetMinHoldingTemperature(true),
                    lookItem.GetMaxHoldingTemperature(true));
            }
            else
			{
                state = TemperatureUtils.CheckTemperaturePass(
                    tempF,
                    lookItem.GetMinHoldingTemperature(false),
                    lookItem.GetMaxHoldingTemperature(false));
            }
            return state;
        }
    }
}
