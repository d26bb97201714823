/*
 * Request carrying the install image whose values are to be updated.
 */
namespace EldeLio.Models.AdminObjects
{
    public class InstallImageUpdateRequest
    {
        public InstallImage InstallImage { get; set; }
    }
}
