/*
 * Describes an install image tied to a reference object by its key and type. Construction runs the
 * base defaults first, then sets the key to 0, the type to Unknown and the image bytes to null.
 */
namespace EldeLio.Models.AdminObjects
{
    public class InstallImage : InstallImageBase
    {
        public enum RefObjectType
        {
            Unknown = 0,
            HBContainer = 1,
            SPoint = 2,
            GPoint = 3
        }

        public long ReferenceObjectPkey { get; set; }
        public RefObjectType ReferenceObjectType { get; set; }
        public byte[] Image { get; set; }

        public InstallImage() : base()
        {
            ReferenceObjectPkey = 0;
            ReferenceObjectType = RefObjectType.Unknown;

            Image = null;
        }
    }
}
