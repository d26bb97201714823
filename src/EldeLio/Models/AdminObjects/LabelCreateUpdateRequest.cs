/*
 * Request carrying one label to create or update.
 */
namespace EldeLio.Models.AdminObjects
{
    public class LabelCreateUpdateRequest
    {
        public HBLabel Label { get; set; }
    }
}
