/*
 * Reply to a password reset request, with the outcome, a validity period in hours and a display
 * message.
 */
namespace EldeLio.Models.AdminObjects
{
    public class PasswordResetResponseData
    {
        public CreateObjectResult Result { get; set; }
        public int ValidHours { get; set; }
        public string DisplayMessage { get; set; }
    }
}
