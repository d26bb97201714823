/*
 * Two nullable bounds; a null bound holds no value at all.
 */
namespace EldeLio.Models.AdminObjects
{
    public class DataRange
    {
        public double? MinValue { get; set; }
        public double? MaxValue { get; set; }
    }
}
