/*
 * Reply to a notification destination update, with the outcome and a display message.
 */
namespace EldeLio.Models.AdminObjects
{
    public class NotificationDestinationUpdateResponseData
    {
        public UpdateObjectResult Result { get; set; }
        public string DisplayMessage { get; set; }
    }
}
