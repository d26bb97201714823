/*
 * Carries a single organisation id, the request's only value.
 */
namespace EldeLio.Models.RptObjects
{
    public class OrgStatusRequestData
    {
        public long OrgID { get; set; }
    }
}
