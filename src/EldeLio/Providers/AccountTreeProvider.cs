/*
 * Reads the container tree under a given top container. RunAsync hands the id to a pool thread,
 * where PerformWork posts an empty body to a URL ending in that id. It raises OnFeedback on a
 * transport exception and then reports the status and the parsed tree, or null, through
 * OnRequestComplete.
 */
using System.Threading;
using Newtonsoft.Json;
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.AdminObjects;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;

namespace EldeLio.Providers
{
    public class AccountTreeProvider : ProviderBase<HBContainerTree>
    {
        public AccountTreeProvider()
        {

        }
		
		public void RunAsync(long topContainer)
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(topContainer); }, null);
        }

        private void PerformWork(long topContainer)
        {
            string postData = null;
            // The id is appended with no separator, so for id 42 the URL is the configured base
            // text followed directly by 42.
            string url = string.Format("{0}{1}",
                PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.AccountTree),
                topContainer);

            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            HBContainerTree obj = null;
            if (response.RequestCompleted)
            {
                obj = JsonConvert.DeserializeObject<HBContainerTree>(response.Content);
            }

            this.OnRequestComplete(response.StatusCode, obj);
        }
    }
}
