/*
 * Fetches a flattened entity tree on a pool thread. The request is serialized and posted with the
 * session token and timeout, and OnFeedback reports a transport exception. OnRequestComplete then
 * receives the status code with the parsed EntityFlatTreeData, or null.
 */
using System.Threading;
using Newtonsoft.Json;
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.AdminObjects;
using EldeLio.Utils;

namespace EldeLio.Providers
{
    public class EntityFlatTreeProvider : ProviderBase<EntityFlatTreeData>
    {
        public EntityFlatTreeProvider()
        {

        }
		
		public void RunAsync(EntityFlatTreeRequestData req)
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(req); }, null);
        }

        private void PerformWork(EntityFlatTreeRequestData req)
        {
            string postData = JsonConvert.SerializeObject(req);
            string url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.EntityFlatTreeRead);

            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            EntityFlatTreeData obj = null;
            // Parsing needs both a completed request and non-null content; otherwise listeners get
            // a null tree with the response's status code.
            if (response.RequestCompleted && response.Content != null)
            {
                obj = JsonConvert.DeserializeObject<EntityFlatTreeData>(response.Content);
            }

            this.OnRequestComplete(response.StatusCode, obj);
        }
    }
}
