/*
 * Creates a sample temperature record through the portal. A pool thread serializes the request
 * with second-precision dates and posts it with the session token and the configured timeout. It
 * raises error feedback on a transport exception, then raises RequestComplete with the status code
 * and the parsed create response, or null.
 */
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Threading;

namespace EldeLio.Providers
{
    public class SampleTemperatureCreateProvider : ProviderBase<SPSampleTemperatureCreateResponse>
    {
        public void RunAsync(SPSampleTemperatureCreateRequest req)
        {
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(req); });
        }

        private void PerformWork(SPSampleTemperatureCreateRequest req)
        {
            // Fractional seconds and zone are dropped, so 08:30:15.900 local time is sent as
            // 08:30:15.
            var jsonReq = JsonConvert.SerializeObject(req, new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-ddTHH:mm:ss" });

            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SampleTempCreate);

            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonReq, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);

            SPSampleTemperatureCreateResponse exist = null;
            if (requestResults.RequestCompleted)
            {
                exist = JsonConvert.DeserializeObject<SPSampleTemperatureCreateResponse>(requestResults.Content);
            }

            OnRequestComplete(requestResults.StatusCode, exist);
        }
    }
}
