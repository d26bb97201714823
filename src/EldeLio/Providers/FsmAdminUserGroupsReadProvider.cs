/*
 * Reads admin user groups from the portal on a pool thread. PerformWork serializes the request
 * with second-precision dates, posts it and reports a transport exception through OnFeedback. It
 * then reports the status code with the deserialized FsmAdminUserGroupReadResponse, or null,
 * through OnRequestComplete.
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
    public class FsmAdminUserGroupsReadProvider : ProviderBase<FsmAdminUserGroupReadResponse>
    {

        public FsmAdminUserGroupsReadProvider()
        {

        }

        public void RunAsync(FsmAdminUserGroupReadRequest req)
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(req); }, null);
        }

        private void PerformWork(FsmAdminUserGroupReadRequest req)
        {
            string postData = JsonConvert.SerializeObject(req, new JsonConverter[] { new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-ddTHH:mm:ss" } });
            string url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.FsmAdminUserGroupsRead);

            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            // A failed request still reaches OnRequestComplete, with null data, after the feedback
            // error, so listeners see both events for one call.
            FsmAdminUserGroupReadResponse obj = null;
            if (response.RequestCompleted)
            {
                obj = JsonConvert.DeserializeObject<FsmAdminUserGroupReadResponse>(response.Content);
            }

            this.OnRequestComplete(response.StatusCode, obj);
        }
    }
}
