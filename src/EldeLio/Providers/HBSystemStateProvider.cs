/*
 * Queries the system state with no request data. A pool thread posts an empty body to the state
 * endpoint, relying on the session token for identification. It passes the deserialized state
 * object, or null, to RequestComplete together with the status code.
 */
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.AdminObjects;
using EldeLio.Utils;
using Newtonsoft.Json;
using System.Threading;

namespace EldeLio.Providers
{
    public class HBSystemStateProvider : ProviderBase<HBSystemState>
    {
        public void RunAsync()
        {
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(); });
        }

        private void PerformWork()
        {
            //request body parameter is not used, Authorization is the token
            string jsonReq = null;
            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.HBSystemState);
            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonReq, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);

            HBSystemState exist = null;
            if (requestResults.RequestCompleted && requestResults != null)
            {
                exist = JsonConvert.DeserializeObject<HBSystemState>(requestResults.Content);
            }

            // Runs after any error feedback, so a subscriber sees the feedback message before the
            // completion.
            OnRequestComplete(requestResults.StatusCode, exist);
        }
    }
}
