/*
 * Response model in which every field is nullable, so a missing value stays null instead of
 * becoming zero or false.
 */
namespace EldeLio.Models
{
    public class GatewaySelectResponseData
    {
        public long? DeviceID { get; set; }
        public long? GpPkey { get; set; }
        public long? GpContainerPkey { get; set; }
        public string GpDescription { get; set; }
        public string GpDescriptionID { get; set; }
        public bool? GpIsActiveStatus { get; set; }

        /// <summary>
        /// All six fields start as null, so any field that the deserialized JSON omits keeps null.
        /// </summary>
        public GatewaySelectResponseData()
        {
            DeviceID = null;
            GpPkey = null;
            GpContainerPkey = null;
            GpDescription = null;
            GpDescriptionID = null;
            GpIsActiveStatus = null;
        }
    }
}
