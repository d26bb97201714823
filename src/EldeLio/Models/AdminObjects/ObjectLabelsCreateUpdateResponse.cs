/*
 * Reply to an object label create or update, carrying its outcome.
 */
namespace EldeLio.Models.AdminObjects
{
    public class ObjectLabelsCreateUpdateResponse
    {
        public CreateUpdateObjectResult CreateUpdateResult { get; set; }

    }
}
