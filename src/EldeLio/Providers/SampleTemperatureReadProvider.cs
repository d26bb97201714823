/*
 * Reads sample temperatures in the background and, after any error feedback, reports the status
 * code and parsed response through RequestComplete on the pool thread.
 */
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;
using Newtonsoft.Json;
using System.Threading;

namespace EldeLio.Providers
{
    public class SampleTemperatureReadProvider : ProviderBase<SPSampleTemperatureReadResponse>
    {
        public void RunAsync(SPSampleTemperatureReadRequest req)
        {
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(req); });
        }

        private void PerformWork(SPSampleTemperatureReadRequest req)
        {
            // Unlike the create provider, no date converter is passed here, so any dates in the
            // request use Json.NET's default ISO 8601 format, which can keep fractions of a
            // second.
            var jsonReq = JsonConvert.SerializeObject(req);

            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SampleTempRead);

            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonReq, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);

            SPSampleTemperatureReadResponse exist = null;
            if (requestResults.RequestCompleted)
            {
                exist = JsonConvert.DeserializeObject<SPSampleTemperatureReadResponse>(requestResults.Content);
            }
            OnRequestComplete(requestResults.StatusCode, exist);
        }
    }
}
