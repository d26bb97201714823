/*
 * Request to change a user's password, carrying a token and the account and user identifiers. Both
 * password setters pass values through StrUtils.Left with 30, the same length HBUser uses.
 * PasswordNeverExpires starts true.
 */
using EldeLio.Utils;

namespace EldeLio.Models.AdminObjects
{
    public class PasswordChangeRequestData
    {
        private string _newpassword;
        private string _oldpassword;
        public string Token { get; set; }
        public long AdminContainerPKey { get; set; }
        public int UserPKey { get; set; }
        public string UserEmail { get; set; }
        public string NewPassword
        {
            get => _newpassword;
            set => _newpassword = StrUtils.Left(value, 30);
        }
        public string OldPassword
        {
            get => _oldpassword;
            set => _oldpassword = StrUtils.Left(value, 30);
        }
        public bool PasswordNeverExpires { get; set; }
        public PasswordChangeRequestData()
        {
            PasswordNeverExpires = true;
        }
    }
}
