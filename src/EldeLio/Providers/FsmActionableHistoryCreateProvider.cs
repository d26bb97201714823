/*
 * Records actionable history on the portal in the background. RunAsync queues the work, and
 * PerformWork serializes the request with dates in a fixed second-precision format and posts it
 * with the session token and timeout. It raises OnFeedback for a transport exception and passes
 * the create response, or null, with the status code to OnRequestComplete.
 */
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.AdminObjects;
using EldeLio.Models.FsmObjects;
using EldeLio.Utils;

namespace EldeLio.Providers
{
    public class FsmActionableHistoryCreateProvider : ProviderBase<FsmActionableHistoryCreateResponse>
    {

        public FsmActionableHistoryCreateProvider()
        {

        }

        public void RunAsync(FsmActionableHistoryCreateRequest req)
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(req); }, null);
        }

        private void PerformWork(FsmActionableHistoryCreateRequest req)
        {
            // A DateTime of 09:30:00.500 becomes ...T09:30:00; the half second and any offset are
            // not sent.
            string postData = JsonConvert.SerializeObject(req, new JsonConverter[] { new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-ddTHH:mm:ss" } });
            string url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.FsmActionableHistoryCreate);

            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            FsmActionableHistoryCreateResponse obj = null;
            if (response.RequestCompleted)
            {
                obj = JsonConvert.DeserializeObject<FsmActionableHistoryCreateResponse>(response.Content);
            }

            this.OnRequestComplete(response.StatusCode, obj);
        }
    }
}
