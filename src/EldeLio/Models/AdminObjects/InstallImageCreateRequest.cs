/*
 * Data for creating an install image: the reference object, the image bytes and a file name that
 * is passed through StrUtils.Left with 50 on set.
 */
using EldeLio.Utils;

namespace EldeLio.Models.AdminObjects
{
    public class InstallImageCreateRequest
    {
        public long ReferenceObjectPkey { get; set; }
        public InstallImage.RefObjectType ReferenceObjectType { get; set; }
        public byte[] Image { get; set; }
        private string _fileName { get; set; }
        public string FileName
        {
            get => _fileName;
            set => _fileName = StrUtils.Left(value, 50);
        }
    }
}
