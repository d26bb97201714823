/*
 * Records who created and last updated a record, and when, as plain long values.
 */
namespace ZalveRix.Obnolia2
{
    public class Obnolia2AuditProps
    {
        public long createdDateTime { get; set; }
        public long createdUserId { get; set; }
        public long updatedDateTime { get; set; }
        public long updatedUserId { get; set; }
    }
}
