/*
 * Reads admin corrective actions in the background. The request is serialized with dates in
 * yyyy-MM-ddTHH:mm:ss form and posted with the session token and timeout. Any transport exception
 * is raised through OnFeedback, and the parsed response, or null, is passed with the HTTP status
 * to OnRequestComplete.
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
    public class FsmAdminCorrectiveActionReadProvider : ProviderBase<FsmAdminCorrectiveActionReadResponse>
    {

        public FsmAdminCorrectiveActionReadProvider()
        {

        }

        public void RunAsync(FsmAdminCorrectiveActionReadRequest req)
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(req); }, null);
        }

        private void PerformWork(FsmAdminCorrectiveActionReadRequest req)
        {
            string postData = JsonConvert.SerializeObject(req, new JsonConverter[] { new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-ddTHH:mm:ss" } });
            string url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.FsmAdminCorrectiveActionRead);

            // The token and timeout are read when the work runs, so changes to LibCache or
            // LibSettings after RunAsync still apply to this request.
            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            FsmAdminCorrectiveActionReadResponse obj = null;
            if (response.RequestCompleted)
            {
                obj = JsonConvert.DeserializeObject<FsmAdminCorrectiveActionReadResponse>(response.Content);
            }

            this.OnRequestComplete(response.StatusCode, obj);
        }
    }
}
