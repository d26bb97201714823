/*
 * Reply to a destination units update, with the outcome and an error message.
 */
namespace EldeLio.Models.AdminObjects
{
    public class NotificationDestinationUnitsUpdateResponseData
    {
        public CreateUpdateObjectResult Result { get; set; }
        public string ErrorMessage { get; set; }
    }
}
