/*
 * Reply to an install image update, carrying only the outcome.
 */
namespace EldeLio.Models.AdminObjects
{
    public class InstallImageUpdateResponse
    {
        public UpdateObjectResult Result { get; set; }
    }
}
