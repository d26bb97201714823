/*
 * Reply to creating a notification destination, with the outcome and a display message.
 */
namespace EldeLio.Models.AdminObjects
{
    public class NotificationDestinationCreateResponseData
    {
        public CreateObjectResult Result { get; set; }
        public string DisplayMessage { get; set; }
    }
}
