/*
 * Grid row that extends UnitStop with preformatted arrival and departure display strings and two
 * boolean flags.
 */
using EldeLio.Models.TrObjects;
using Xamarin.Forms;

namespace EldeLio.Models.GridObjects
{
    public class UnitStopByAccountGridItem : UnitStop
    {
        public string ActualArrivalTimestampDisplay { get; set; }

        public string ActualDepartureTimestampDisplay { get; set; }

        public bool IsAccountUnitStop { get; set; }

        public bool IsInsideLocationLocationArea { get; set; }
    }
}
