/*
 * Lists entity containers. A default request object is posted from a pool thread and the reply is
 * parsed as a wrapper. Only its EntityContainerList is handed to OnRequestComplete, so listeners
 * receive a plain list rather than the wrapper.
 */
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.AdminObjects;
using EldeLio.Utils;

namespace EldeLio.Providers
{
    public class EntityContainersProvider : ProviderBase<List<HBContainer>>
    {
        public EntityContainersProvider()
        {

        }

		public void RunAsync()
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(); }, null);
        }

        private void PerformWork()
        {
            EntityContainersRequestData req = new EntityContainersRequestData();
            var postData = JsonConvert.SerializeObject(req);
            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.EntityContainers);

            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            EntityContainersResponseData obj = null;
            // Content is checked for null here as well as completion, so a completed request with
            // no body yields a null list.
            if (response.RequestCompleted && response.Content != null)
            {
                obj = JsonConvert.DeserializeObject<EntityContainersResponseData>(response.Content);
            }
            // Null when nothing was parsed; a parsed wrapper may still carry a null list.
            List<HBContainer> outList = obj == null ? null : obj.EntityContainerList;
            this.OnRequestComplete(response.StatusCode, outList);
        }
    }
}
