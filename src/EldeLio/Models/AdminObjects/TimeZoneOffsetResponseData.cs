using System;

namespace EldeLio.Models.AdminObjects
{
    /// <summary>
    /// Offset of a time zone from UTC, with its abbreviation; TzFound is false when the zone
    /// is unknown.
    /// </summary>
    public class TimeZoneOffsetResponseData
    {
        public bool TzFound { get; set; }
        public TimeSpan UTCOffset { get; set; }
        public string TzAbbrev { get; set; }
    }
}
