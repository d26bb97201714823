/*
 * Reply to a label create or update, carrying its outcome.
 */
namespace EldeLio.Models.AdminObjects
{
    public class LabelCreateUpdateResponse
    {
        public CreateUpdateObjectResult Result { get; set; }
    }
}
