/*
 * Reads the notes of an Smi in the background. The request goes out as JSON with the session token
 * on a pool thread. RequestComplete then receives the status code and the parsed notes response,
 * which is null when the request did not complete.
 */
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;
using Newtonsoft.Json;
using System.Threading;

namespace EldeLio.Providers
{
    public class SmiNotesReadProvider : ProviderBase<SmiNotesReadResponseData>
    {
        public void RunAsync(SmiNotesReadRequestData req)
        {
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(req); });
        }

        private void PerformWork(SmiNotesReadRequestData req)
        {
            var jsonReq = JsonConvert.SerializeObject(req);

            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SmiNotesRead);

            // This call returns the finished result, so the pool thread waits here for the
            // response.
            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonReq, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);

            SmiNotesReadResponseData exist = null;
            if (requestResults.RequestCompleted)
            {
                exist = JsonConvert.DeserializeObject<SmiNotesReadResponseData>(requestResults.Content);
            }

            OnRequestComplete(requestResults.StatusCode, exist);
        }
    }
}
