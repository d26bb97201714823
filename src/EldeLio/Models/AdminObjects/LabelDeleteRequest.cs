/*
 * Request to delete the label with PKey under the given AdminOrgMasterPKey.
 */
namespace EldeLio.Models.AdminObjects
{
    public class LabelDeleteRequest
    {
        public int AdminOrgMasterPKey { get; set; }
        public int PKey { get; set; }

    }
}
