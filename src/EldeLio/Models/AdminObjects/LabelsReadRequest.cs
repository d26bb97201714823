/*
 * Request for the labels under one AdminOrgMasterPKey.
 */
namespace EldeLio.Models.AdminObjects
{
    public class LabelsReadRequest
    {
        public int AdminOrgMasterPKey { get; set; }
    }
}
