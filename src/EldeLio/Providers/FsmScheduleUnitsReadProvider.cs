/*
 * Reads schedule units in the background, following the same path as the other schedule providers.
 * A pool thread serializes the request with second-precision dates and posts it with the session
 * token and the configured timeout. It then raises RequestComplete with the HTTP status and the
 * deserialized units response.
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
    public class FsmScheduleUnitsReadProvider : ProviderBase<FsmScheduleUnitsReadResponse>
    {
        public void RunAsync(FsmScheduleUnitsReadRequest req)
        {
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(req); });
        }

        private void PerformWork(FsmScheduleUnitsReadRequest req)
        {
            var jsonReq = JsonConvert.SerializeObject(req, new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-ddTHH:mm:ss" });
            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.FsmScheduleUnitsRead);
            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonReq, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);

            // Stays null when the request did not complete, so handlers must check for null before
            // using the response even though RequestComplete fires.
            FsmScheduleUnitsReadResponse exist = null;
            if (requestResults.RequestCompleted)
            {
                exist = JsonConvert.DeserializeObject<FsmScheduleUnitsReadResponse>(requestResults.Content);
            }

            OnRequestComplete(requestResults.StatusCode, exist);
        }
    }
}
