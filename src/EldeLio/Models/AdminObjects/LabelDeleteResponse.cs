/*
 * Holds the delete outcome for a label, plus exception message text.
 */
namespace EldeLio.Models.AdminObjects
{
    public class LabelDeleteResponse
    {
        public DeleteObjectResult Result { get; set; }

        public string ExceptionMessage { get; set; }
    }
}
