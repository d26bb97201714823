/*
 * A record of keys, descriptions, an optional DataRange and EUsageType flags, with one flag test.
 */
namespace EldeLio.Models.AdminObjects
{
    public class SPoint
    {
        public long Pkey { get; set; }
        public string Description { get; set; }
        public string DescriptionID { get; set; }
        public string DeviceID { get; set; }
        public long SPointProfilePKey { get; set; }
        public long? AdminDataRangePKey { get; set; }
        public DataRange DataRange { get; set; }
        public int ImagePkey { get; set; }
        public EUsageType UsageType { get; set; }

        /// <summary>
        /// True only when every bit of usage is set: with UsageType 3, asking for Sample (2) gives
        /// 3 &amp; 2 = 2, which is true, and None is always true.
        /// </summary>
        public bool IsUsageTypeSet(EUsageType usage)
        {
            return (UsageType & usage) == usage;
        }
    }
}
