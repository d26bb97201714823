/*
 * Reads canned notes from the portal on a thread-pool thread. It posts the serialized request with
 * the session token and hands the parsed CannedNotesReadResponse, or null, to OnRequestComplete
 * alongside the HTTP status.
 */
using System.Threading;
using Newtonsoft.Json;
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.AdminObjects;
using EldeLio.Utils;

namespace EldeLio.Providers
{
    public class CannedNotesReadProvider : ProviderBase<CannedNotesReadResponse>
    {
        public CannedNotesReadProvider()
        {

        }

		public void RunAsync(CannedNotesReadRequest req)
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(req); }, null);
        }

        private void PerformWork(CannedNotesReadRequest req)
        {
            string postData = JsonConvert.SerializeObject(req);
            string url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.CannedNotesRead);

            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            // obj stays null whenever the request did not complete, so listeners must handle a
            // null result next to whatever status code the response carries.
            CannedNotesReadResponse obj = null;
            if (response.RequestCompleted)
            {
                obj = JsonConvert.DeserializeObject<CannedNotesReadResponse>(response.Content);
            }

            this.OnRequestComplete(response.StatusCode, obj);
        }
    }
}
