/*
 * Fetches the status of an organization. RunAsync takes only the top container id, and PerformWork
 * wraps it as the OrgID of a request object. That object is posted as JSON with the session token
 * on a pool thread, and the deserialized status response is reported through RequestComplete.
 */
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;
using Newtonsoft.Json;
using System.Threading;

namespace EldeLio.Providers
{
    public class OrgStatusProvider : ProviderBase<OrgStatusResponseData>
    {
        public void RunAsync(long topContainer)
        {
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(topContainer); });
        }

        private void PerformWork(long topContainer)
        {
            var reqData = new OrgStatusRequestData();
            // The caller's top container id is sent as the organization id, and no other request
            // field is set here.
            reqData.OrgID = topContainer;
            var jsonreqData = JsonConvert.SerializeObject(reqData);
            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.OrgStatus);
            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonreqData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);

            OrgStatusResponseData exist = null;
            if (requestResults.RequestCompleted && requestResults != null)
            {
                exist = JsonConvert.DeserializeObject<OrgStatusResponseData>(requestResults.Content);
            }

            OnRequestComplete(requestResults.StatusCode, exist);
        }
    }
}
