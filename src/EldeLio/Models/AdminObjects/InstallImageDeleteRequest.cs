/*
 * Request naming the install image to delete by its key.
 */
namespace EldeLio.Models.AdminObjects
{
    public class InstallImageDeleteRequest
    {
        public long Pkey { get; set; }
    }
}
