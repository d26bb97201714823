/*
 * Reply to a password change, with its outcome and a display message.
 */
namespace EldeLio.Models.AdminObjects
{
    public class PasswordChangeResponseData
    {
        public UpdateObjectResult Result { get; set; }
        public string DisplayMessage { get; set; }
    }
}
