using EldeLio.Http;
using EldeLio.Utils;
using Newtonsoft.Json;
using EldeLio.Events;
using EldeLio.Models.AdminObjects;
using System.Threading;

namespace EldeLio.Providers
{
    /// <summary>
    /// Ends the session; the response type is string only so the base event can carry an empty
    /// value.
    /// </summary>
    public class LogoutProvider : ProviderBase<string>
    {
        public void RunAsync()
        {
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(); });
        }

        private void PerformWork()
        {
            //request body parameter is not used, Authorization is the token
            const string jsonReq = "";
            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.Logout);
            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonReq, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);
            else
                LibCache.SessionToken = null;

            //If there is no content from the respond, it is successful
            OnRequestComplete(requestResults.StatusCode, "");
        }
    }
}
