/*
 * Holds the delete outcome as a public field rather than a property.
 */
namespace EldeLio.Models.AdminObjects
{
    public class InstallImageDeleteResponse
    {
        public DeleteObjectResult result;
    }
}
