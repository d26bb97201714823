/*
 * Signs a user in and keeps the session for the rest of the library. A pool thread posts the user
 * name, password and configured session lifetime without an authorization token. On a successful
 * response code it stores the returned token in LibCache, where the other providers read it for
 * their own requests. The token is stored before RequestComplete fires, so a handler can start
 * authenticated calls at once.
 */
using EldeLio.Http;
using EldeLio.Utils;
using Newtonsoft.Json;
using EldeLio.Events;
using EldeLio.Models.AdminObjects;
using System.Threading;

namespace EldeLio.Providers
{
    public class LoginUserProvider : ProviderBase<LoginUserResponseData>
    {
        public void RunAsync(string userName, string password)
        {
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(userName, password); });
        }

        private void PerformWork(string userName, string password)
        {
            var reqData = new LoginUserRequestData
            {
                UserName = userName,
                Password = password,
                ExpirationMins = LibSettings.SessionExpirationMins
            };

            var jsonreqData = JsonConvert.SerializeObject(reqData);
            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.LoginUser);

            //NOTE: authenication is null because login provider is the one that generates it
            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonreqData, null, LibSettings.HttpTimeoutSec);
            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);

            LoginUserResponseData exist = null;
            if (requestResults.RequestCompleted)
            {
                exist = JsonConvert.DeserializeObject<LoginUserResponseData>(requestResults.Content);

                //save the session token from the response; a refused sign-in keeps the previous one
                if (exist != null && exist.ResponseCode == LoginUserResponseData.ResponseCodes.Success)
                {
                    LibCache.SessionToken = exist.SessionToken;
                }
            }

            OnRequestComplete(requestResults.StatusCode, exist);
        }
    }
}
