/*
 * Reads the admin list of actionables from the portal on a thread-pool thread. The request is
 * serialized with second-precision dates and posted with the session token. Any error goes to
 * OnFeedback, and then the parsed response, or null when the request did not complete, is
 * delivered through OnRequestComplete.
 */
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.FsmObjects;
using EldeLio.Utils;

namespace EldeLio.Providers
{
    public class FsmAdminActionablesReadProvider : ProviderBase<FsmAdminActionablesReadResponse>
    {

        public FsmAdminActionablesReadProvider()
        {

        }

        /// <summary>
        /// Returns immediately; results come back on the worker thread, so listeners should not
        /// assume they run on the caller's thread.
        /// </summary>
        public void RunAsync(FsmAdminActionablesReadRequest req)
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(req); }, null);
        }

        private void PerformWork(FsmAdminActionablesReadRequest req)
        {
            string postData = JsonConvert.SerializeObject(req, new JsonConverter[] { new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-ddTHH:mm:ss" } });
            string url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.FsmAdminActionablesRead);

            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            FsmAdminActionablesReadResponse obj = null;
            if (response.RequestCompleted)
            {
                obj = JsonConvert.DeserializeObject<FsmAdminActionablesReadResponse>(response.Content);
            }

            this.OnRequestComplete(response.StatusCode, obj);
        }
    }
}
