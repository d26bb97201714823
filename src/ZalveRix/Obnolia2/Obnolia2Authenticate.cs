/*
 * Carries an access token with its type, expiry value and scope as plain properties.
 */
namespace ZalveRix.Obnolia2
{
    public class Obnolia2Authenticate
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public long expires_in { get; set; }
        public string scope { get; set; }
    }
}
