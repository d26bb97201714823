/*
 * Request for a password reset, identified by an email address.
 */
namespace EldeLio.Models.AdminObjects
{
    public class PasswordResetRequestData
    {
        public string EmailAddress { get; set; }
    }
}
