/*
 * Holds one session's cached state: the login response, the user profile, the daily routine, the
 * current and previous temperature logs with their entries, and the lookup lists of menu items and
 * equipment. The constructor calls Clear, so a new instance starts with every reference null and
 * both log ids 0. The accessors report a missing token or location as null or 0 instead of
 * throwing.
 */
using System;
using System.Collections.Generic;

namespace ZalveRix.Obnolia2
{
    public class Obnolia2Data
    {
        public Obnolia2Authenticate Login { get; set; }

        public Obnolia2UserProfile User { get; set; }

        // The auto routine items to show
        public Obnolia2DailyRoutine Routine { get; set; }

        // Currently cached temperature log between 
        // syncs with the server
        public long CurrentLogId { get; set; }

        public Obnolia2TemperatureLog CurrentLog { get; set; }

        public List<Obnolia2TemperatureLogEntry> CurrentTempLogEntries { get; set; }

        public List<Obnolia2LookMenuItem> LookMenuItems { get; set; }

        public List<Obnolia2EqpTemperatureLogEntry> CurrentEqpTempLogEntries { get; set; }

        public List<Obnolia2LookEquipmentListed> LookEquipments { get; set; }

        // The last submitted log prior to the current log
        public long PreviousLogId { get; set; }

        public List<Obnolia2TemperatureLogEntry> PreviousLogEntries { get; set; }

        public List<Obnolia2TemperatureLogEntry> OffStandardTooCold { get; set; }

        // Empty constructor
        public Obnolia2Data()
        {
            this.Clear();
        }

        /// <summary>
        /// Resets every property so that the object can be reused after logout or before a fresh
        /// sync.
        /// </summary>
        public void Clear()
        {
            Login = null;
            User = null;
            Routine = null;
            CurrentLogId = 0;
            CurrentLog = null;
            CurrentTempLogEntries = null;
            LookMenuItems = null;
            CurrentEqpTempLogEntries = null;
            LookEquipments = null;
            PreviousLogId = 0;
            PreviousLogEntries = null;
            OffStandardTooCold = null;
        }

        /// <summary>
        /// A token made only of whitespace counts as absent.
        /// </summary>
        public bool HasAccessToken()
        {
            return this.Login != null && !string.IsNullOrWhiteSpace(this.Login.access_token);
        }

        public string GetAccessToken()
        {
            if (HasAccessToken())
            {
                return Login.access_token;
            }
            return null;
        }

        /// <summary>
        /// Only a home location id above zero counts as set, and GetLocation returns 0 otherwise.
        /// </summary>
        public bool HasLocation()
        {
            return User != null && User.homeLocation > 0;
        }

        public long GetLocation()
        {
            if (HasLocation())
            {
                return User.homeLocation;
            }
            return 0;
        }

        /// <summary>
        /// Returns the routine's tasks whose task type equals lookTask, in routine order. The
        /// result is an empty list when there is no routine or no tasks.
        /// </summary>
        public List<Obnolia2Task> GetTasks(int lookTask)
        {
            List<Obnolia2Task> tasks = new List<Obnolia2Task>();
            var routineTasks = this.Routine?.tasks;
            if (routineTasks != null)
            {
                foreach (var task in routineTasks)
                {
                    if (task.task == lookTask)
                    {
                        tasks.Add(task);
                    }
                }
            }
            return tasks;
        }

        public bool HasRoutineForDate(DateTime localNow)
        {
            if (Routine == null)
            {
                return false;
            }
            var s = localNow.ToString("yyyyMMdd");
            // The routine's dateInt must read as the local date in eight-digit year, month, day
            // form for this comparison to match.
            return s.Equals(Routine.dateInt.ToString());
        }
    }
}
