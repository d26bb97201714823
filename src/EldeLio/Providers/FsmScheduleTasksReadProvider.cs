/*
 * Reads schedule tasks from the portal in the background. RunAsync queues PerformWork on the
 * thread pool. PerformWork posts the request as JSON with the cached session token and raises
 * error feedback for a transport exception. It then raises RequestComplete with the status code
 * and the parsed response, or null when the request did not complete.
 */
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.FsmObjects;
using EldeLio.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Threading;

namespace EldeLio.Providers
{
    public class FsmScheduleTasksReadProvider : ProviderBase<FsmScheduleTasksReadResponse>
    {
        public void RunAsync(FsmScheduleTasksReadRequest req)
        {
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(req); });
        }

        private void PerformWork(FsmScheduleTasksReadRequest req)
        {
            // Dates are written to the second with no zone, so a time of 14:05:09.750 goes out as
            // 14:05:09.
            var jsonReq = JsonConvert.SerializeObject(req, new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-ddTHH:mm:ss" });
            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.FsmScheduleTasksRead);
            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonReq, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);

            FsmScheduleTasksReadResponse exist = null;
            if (requestResults.RequestCompleted)
            {
                exist = JsonConvert.DeserializeObject<FsmScheduleTasksReadResponse>(requestResults.Content);
            }

            OnRequestComplete(requestResults.StatusCode, exist);
        }
    }
}
