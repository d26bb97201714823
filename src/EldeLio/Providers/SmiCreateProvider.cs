/*
 * Sends an Smi create request to the portal. The request is serialized with default settings and
 * posted on a pool thread under the session token. The deserialized create response goes to
 * RequestComplete with the status code, or null goes there when the request did not complete.
 */
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;
using Newtonsoft.Json;
using System.Threading;

namespace EldeLio.Providers
{
    public class SmiCreateProvider : ProviderBase<SmiCreateResponseData>
    {
        public void RunAsync(SmiCreateRequestData req)
        {
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(req); });
        }

        private void PerformWork(SmiCreateRequestData req)
        {
            var jsonReq = JsonConvert.SerializeObject(req);

            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SmiCreate);

            // The timeout in seconds comes from LibSettings and is the same setting every provider
            // passes.
            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonReq, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);

            SmiCreateResponseData exist = null;
            if (requestResults.RequestCompleted)
            {
                exist = JsonConvert.DeserializeObject<SmiCreateResponseData>(requestResults.Content);
            }

            OnRequestComplete(requestResults.StatusCode, exist);
        }
    }
}
