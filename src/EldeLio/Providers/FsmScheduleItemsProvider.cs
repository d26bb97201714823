/*
 * Reads schedule items in the background. RunAsync queues PerformWork, which serializes the
 * request with dates cut to whole seconds and posts it with the session token and timeout. It
 * raises OnFeedback for any exception, then hands the parsed FsmScheduleItemsReadResponse, or
 * null, together with the status code to OnRequestComplete.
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
    public class FsmScheduleItemsProvider : ProviderBase<FsmScheduleItemsReadResponse>
    {

        public FsmScheduleItemsProvider()
        {

        }

        /// <summary>
        /// Each call queues its own work item, so two RunAsync calls on one provider can complete
        /// in either order.
        /// </summary>
        public void RunAsync(FsmScheduleItemsReadRequest req)
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(req); }, null);
        }

        private void PerformWork(FsmScheduleItemsReadRequest req)
        {
            string postData = JsonConvert.SerializeObject(req, new JsonConverter[] { new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-ddTHH:mm:ss" } });
            string url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.FsmScheduleItemsRead);

            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            FsmScheduleItemsReadResponse obj = null;
            if (response.RequestCompleted)
            {
                obj = JsonConvert.DeserializeObject<FsmScheduleItemsReadResponse>(response.Content);
            }

            this.OnRequestComplete(response.StatusCode, obj);
        }
    }
}
