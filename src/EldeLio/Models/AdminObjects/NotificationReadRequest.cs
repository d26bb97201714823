/*
 * Request to read a notification destination by its key, where returning its unit links is off by
 * default.
 */
namespace EldeLio.Models.AdminObjects
{
    public class NotificationReadRequest
    {
        public NotificationReadRequest()
        {
            ReturnNotificationDestinationUnits = false;
        }

        public long PKey { get; set; }
        public bool ReturnNotificationDestinationUnits { get; set; }
    }
}
