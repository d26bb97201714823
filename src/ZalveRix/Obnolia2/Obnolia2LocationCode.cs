/*
 * Pairs a numeric id with a location code string as plain properties.
 */
namespace ZalveRix.Obnolia2
{
    /// <summary>
    /// Obnolia2 Channel_Look_LocationCode
    /// </summary>
    public class Obnolia2LocationCode
    {
        public int id { get; set; }
        public string locationCd { get; set; }
    }
}
