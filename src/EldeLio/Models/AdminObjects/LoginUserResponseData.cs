/*
 * Result of a login attempt, with the outcome code, the user, a session token, the account name
 * and type, and an announcement.
 */
using System;

namespace EldeLio.Models.AdminObjects
{
    public class LoginUserResponseData
    {
        /// <summary>
        /// Numbering starts at UnknownFailure with value 0, so a default ResponseCodes value reads
        /// as a failure.
        /// </summary>
        public enum ResponseCodes
        {
            UnknownFailure = 0,
            Success = 1,
            UserNotFound = 2,
            InvalidPassword = 3,
            AlreadyLoggedIn = 4,
            NoRespFromServer = 5
        }

        public HBUser HBUser { get; set; }
        public ResponseCodes ResponseCode { get; set; }
        public bool AccountEnabled { get; set; }
        public Guid? SessionToken { get; set; }
        public string UserAccountName { get; set; }
        public HBContainerType UserContainerType { get; set; }
        public string AnnouncementTitle { get; set; }
        public string Announcement { get; set; }

        /// <summary>
        /// The defaults describe a failed attempt with no session: UnknownFailure, a null token and
        /// null texts. AccountEnabled is still true, and HBUser is a new non-null user.
        /// </summary>
        public LoginUserResponseData()
        {
            HBUser = new HBUser();
            ResponseCode = ResponseCodes.UnknownFailure;
            AccountEnabled = true;
            SessionToken = null;
            UserAccountName = null;
            AnnouncementTitle = null;
            Announcement = null;
        }
    }
}
