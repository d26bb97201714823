/*
 * Sends an alert update to the portal off the calling thread and reports the server's reply. The
 * request is serialized to JSON and posted with the current session token and timeout. The
 * deserialized response, or null, is handed to OnRequestComplete with the HTTP status.
 */
using System.Threading;
using Newtonsoft.Json;
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;

namespace EldeLio.Providers
{
    public class AlertUpdateProvider : ProviderBase<AlertUpdateResponseData>
    {
        public AlertUpdateProvider()
        {

        }
		
		public void RunAsync(AlertUpdateRequestData req)
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(req); }, null);
        }

        private void PerformWork(AlertUpdateRequestData req)
        {
            string postData = JsonConvert.SerializeObject(req);
            string url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.AlertUpdate);

            // The session token is read when the work item runs, not when RunAsync was called, so
            // a token change in between is the one used.
            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            AlertUpdateResponseData obj = null;
            if (response.RequestCompleted)
            {
                obj = JsonConvert.DeserializeObject<AlertUpdateResponseData>(response.Content);
            }

            this.OnRequestComplete(response.StatusCode, obj);
        }
    }
}
