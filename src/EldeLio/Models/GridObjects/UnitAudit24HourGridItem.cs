/*
 * Models one row of a 24-hour grid as a time label, six text cells U1 to U6, and a status, all
 * held as strings.
 */
namespace EldeLio.Models.GridObjects
{
    public class UnitAudit24HourGridItem
    {
        public string Time { get; set; }
        public string U1 { get; set; }
        public string U2 { get; set; }
        public string U3 { get; set; }
        public string U4 { get; set; }
        public string U5 { get; set; }
        public string U6 { get; set; }
        public string Status { get; set; }
    }
}
