/*
 * Links one notification destination to one unit container through their keys.
 */
namespace EldeLio.Models.AdminObjects
{
    public class NotificationDestinationUnit
    {
        public long PKey { get; set; }
        public long NotificationDestinationPKey { get; set; }
        public long UnitContainerPKey { get; set; }
    }
}
