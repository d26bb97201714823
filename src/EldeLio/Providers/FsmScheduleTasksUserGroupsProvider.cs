/*
 * Fetches the user groups of schedule tasks without blocking the caller. RunAsync hands the
 * request to a pool thread, where PerformWork posts it as JSON under the session token held in
 * LibCache. Results come back through the events of ProviderBase: feedback first if there is an
 * exception, then RequestComplete at the end of the run.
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
    public class FsmScheduleTasksUserGroupsProvider : ProviderBase<FsmScheduleTasksUserGroupReadResponse>
    {
        public void RunAsync(FsmScheduleTasksUserGroupReadRequest req)
        {
            // RunAsync returns at once, and handlers of both events run on the pool thread, not
            // the caller's.
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(req); });
        }

        private void PerformWork(FsmScheduleTasksUserGroupReadRequest req)
        {
            var jsonReq = JsonConvert.SerializeObject(req, new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-ddTHH:mm:ss" });
            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.FsmScheduleTasksUserGroupsRead);
            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonReq, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);

            FsmScheduleTasksUserGroupReadResponse exist = null;
            if (requestResults.RequestCompleted)
            {
                exist = JsonConvert.DeserializeObject<FsmScheduleTasksUserGroupReadResponse>(requestResults.Content);
            }

            OnRequestComplete(requestResults.StatusCode, exist);
        }
    }
}
