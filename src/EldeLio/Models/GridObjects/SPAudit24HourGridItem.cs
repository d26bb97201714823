/*
 * Models one row of a 24-hour grid as a time label, six text cells with one alert id each, and a
 * status. Every value is a string, so numbers and times must be formatted before they are set, and
 * the row does no conversion of its own.
 */
namespace EldeLio.Models.GridObjects
{
    public class SPAudit24HourGridItem
    {
        public string Time { get; set; }
        public string SP1 { get; set; }
        public string SP2 { get; set; }
        public string SP3 { get; set; }
        public string SP4 { get; set; }
        public string SP5 { get; set; }
        public string SP6 { get; set; }
        public string AlertID1 { get; set; }
        public string AlertID2 { get; set; }
        public string AlertID3 { get; set; }
        public string AlertID4 { get; set; }
        public string AlertID5 { get; set; }
        public string AlertID6 { get; set; }
        public string Status { get; set; }
    }
}
