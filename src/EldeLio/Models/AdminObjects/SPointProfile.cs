/*
 * A key plus two temperature ranges, warning and normal, each held as a From/To pair of decimals.
 */
namespace EldeLio.Models.AdminObjects
{
    public class SPointProfile
    {
        public long PKey { get; set; }
        /// <summary>
        /// Bounds in °C.
        /// </summary>
        public decimal TempWarningFrom { get; set; }
        public decimal TempWarningTo { get; set; }
        public decimal TempNormalFrom { get; set; }
        public decimal TempNormalTo { get; set; }
    }
}
