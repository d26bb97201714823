/*
 * Links one object key to one label key.
 */
namespace EldeLio.Models.AdminObjects
{
    public class ObjectLabel
    {
        public long ObjectPKey { get; set; }
        public int AdminLabelsPKey { get; set; }
    }
}
