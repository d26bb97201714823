/*
 * Accepts an address exactly when System.Net.Mail.MailAddress can parse it; null, empty or
 * malformed input makes the constructor throw, which yields false.
 */
namespace EldeLio.Utils
{
    public static class EmailUtils
    {
        public static bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr != null;
            }
            catch
            {
                return false;
            }
        }
    }
}
