/*
 * Request for the labels linked to one object key.
 */
namespace EldeLio.Models.AdminObjects
{
    public class ObjectLabelsReadRequest
    {
        public long ObjectPKey { get; set; }
    }
}
