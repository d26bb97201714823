/*
 * Sends an Smi end request in the background. PerformWork serializes it and posts it with the
 * session token and the configured timeout. It reports a transport exception as error feedback,
 * then passes the status code and parsed end response to RequestComplete.
 */
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;
using Newtonsoft.Json;
using System.Threading;

namespace EldeLio.Providers
{
    public class SmiEndProvider : ProviderBase<SmiEndResponseData>
    {
        public void RunAsync(SmiEndRequestData req)
        {
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(req); });
        }

        private void PerformWork(SmiEndRequestData req)
        {
            var jsonReq = JsonConvert.SerializeObject(req);

            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SmiEnd);

            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonReq, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);

            // Stays null when the request did not complete, and the completion event still fires
            // so callers get the status code.
            SmiEndResponseData exist = null;
            if (requestResults.RequestCompleted)
            {
                exist = JsonConvert.DeserializeObject<SmiEndResponseData>(requestResults.Content);
            }

            OnRequestComplete(requestResults.StatusCode, exist);
        }
    }
}
