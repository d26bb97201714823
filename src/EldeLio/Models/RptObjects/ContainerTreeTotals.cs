using System.Collections.Generic;

namespace EldeLio.Models.RptObjects
{
    public class ContainerTreeTotals
    {
        public int UnitsCnt { get; set; }
        public int SPointsCnt { get; set; }
        public int MSPointsCnt { get; set; }
        public int GPointsCnt { get; set; }
        public int GpReporting { get; set; }
        public int GpNotReporting { get; set; }
        public int SPointsNotReporting { get; set; }
        /// <summary>
        /// Points by state: 0 critical, 1 warning, 2 OK.
        /// </summary>
        public int[] SpStates { get; set; } = new int[3];
        /// <summary>
        /// Automatic points per profile key; a field, as it is passed by ref.
        /// </summary>
        public Dictionary<long, int> SPProfilesDictionary = new Dictionary<long, int>();
    }
}
