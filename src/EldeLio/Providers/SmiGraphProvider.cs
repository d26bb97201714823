/*
 * Fetches Smi graph data without blocking the caller. A pool thread posts the serialized request
 * with the session token and raises feedback for any transport exception. It then hands the status
 * code and deserialized graph response to RequestComplete.
 */
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;
using Newtonsoft.Json;
using System.Threading;

namespace EldeLio.Providers
{
    public class SmiGraphProvider : ProviderBase<SmiGraphResponseData>
    {
        public void RunAsync(SmiGraphRequestData req)
        {
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(req); });
        }

        private void PerformWork(SmiGraphRequestData req)
        {
            var jsonReq = JsonConvert.SerializeObject(req);

            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SmiGraph);

            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonReq, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);

            // Null when the request did not complete, so handlers should check it before reading
            // graph data.
            SmiGraphResponseData exist = null;
            if (requestResults.RequestCompleted)
            {
                exist = JsonConvert.DeserializeObject<SmiGraphResponseData>(requestResults.Content);
            }

            OnRequestComplete(requestResults.StatusCode, exist);
        }
    }
}
