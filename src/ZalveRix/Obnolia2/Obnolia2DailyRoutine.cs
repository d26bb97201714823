/*
 * Holds one location's routine for a day, with its timing fields and task list. It filters that
 * list into temperature-check tasks or user tasks through Obnolia2Common's task tests.
 */
using System.Collections.Generic;

namespace ZalveRix.Obnolia2
{
    /// <summary>
    /// Obnolia2 daily routines
    /// </summary>
    public class Obnolia2DailyRoutine
    {
        public long location { get; set; }
        public long dateInt { get; set; }
        public string status { get; set; }
        public int arrivalTime { get; set; }
        public int closeTime { get; set; }
        /// <summary>
        /// Nullable, unlike nextDayArrivalTime, so a missing value stays null.
        /// </summary>
        public int? previousDayCloseTime { get; set; }
        public int nextDayArrivalTime { get; set; }
        public List<Obnolia2Task> tasks { get; set; }

        /// <summary>
        /// Return the list of check tasks
        /// </summary>
        /// <returns></returns>
        public List<Obnolia2Task> GetTempProbingTasks()
        {
            // A null task list yields an empty list. Each call builds a new list that keeps the
            // tasks' order.
            List<Obnolia2Task> l = new List<Obnolia2Task>();
            if (tasks != null)
            {
                foreach (Obnolia2Task t in tasks)
                {
                    if (Obnolia2Common.IsLookTaskTemperatureCheck(t.task))
                    {
                        l.Add(t);
                    }
                }
            }
            return l;
        }

        /// <summary>
        /// Return the list of tasks the user can do
        /// </summary>
        /// <returns></returns>
        public List<Obnolia2Task> GetUserTasks()
        {
            List<Obnolia2Task> l = new List<Obnolia2Task>();
            if (tasks != null)
            {
                foreach (Obnolia2Task t in tasks)
                {
                    // Equipment tasks are added to the temperature checks, so for the same tasks
                    // this list contains everything GetTempProbingTasks returns.
                    if (Obnolia2Common.IsLookTaskTemperatureCheck(t.task) ||
                        Obnolia2Common.IsLookTaskEquipment(t.task))
                    {
                        l.Add(t);
                    }
                }
            }
            return l;
        }
    }
}
