/*
 * Holds a point's optional last reading time and its temperature state. A new instance's TempState
 * is OK, since that is the enum's zero value.
 */
using System;

namespace EldeLio.Models.RptObjects
{
    public class SPointState
    {
        public enum EDefrostState
        {
            NotDefrosting,
            Defrosting
        }

        public enum ETempState
        {
            OK,
            Warning,
            Critical
        }

        public DateTime? LastTempDate { get; set; }
        public ETempState TempState { get; set; }
    }
}
