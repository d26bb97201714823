/*
 * Login request with a user name, a password and expiry minutes. The defaults are null strings and
 * -1 minutes.
 */
namespace EldeLio.Models.AdminObjects
{
    public class LoginUserRequestData
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public int ExpirationMins { get; set; }

        public LoginUserRequestData()
        {
            UserName = null;
            Password = null;
            ExpirationMins = -1;
        }
    }
}
