/*
 * Reads details for one container in the background by posting an empty body to the details URL
 * with the id appended. Any exception is reported through OnFeedback, and the parsed
 * EntityDetailsResponseData, or null, through OnRequestComplete.
 */
using System.Threading;
using Newtonsoft.Json;
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.AdminObjects;
using EldeLio.Utils;

namespace EldeLio.Providers
{
    public class EntityDetailsProvider : ProviderBase<EntityDetailsResponseData>
    {
        public EntityDetailsProvider()
        {

        }
        
		public void RunAsync(long topContainer)
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(topContainer); }, null);
        }

        private void PerformWork(long topContainer)
        {
            string postData = null;
            string url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.EntityDetails);
            // The id is appended directly, so any separator must already be part of the base URL;
            // id 7 gives the base text followed by 7.
            url = url + topContainer;

            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            EntityDetailsResponseData obj = null;
            if (response.RequestCompleted)
            {
                obj = JsonConvert.DeserializeObject<EntityDetailsResponseData>(response.Content);
            }

            this.OnRequestComplete(response.StatusCode, obj);
        }
    }
}
