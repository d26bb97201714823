/*
 * Loads the profiles for one account container on a pool thread. PerformWork builds its own
 * request from the container id, posts it with the session token and reports any exception via
 * OnFeedback. It finishes with OnRequestComplete, carrying the status code and the list, or null
 * when the request did not complete.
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
    public class AccountSPointProfilesProvider : ProviderBase<List<SPointProfile>>
    {
        public AccountSPointProfilesProvider()
        {

        }
		
		public void RunAsync(long topContainer)
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(topContainer); }, null);
        }

        private void PerformWork(long topContainer)
        {
            SPointProfileRequestData req = new SPointProfileRequestData();
            req.AccountContainerPkey = topContainer;
            // The container id travels both in the body and, below, in the URL; SelectableOnly is
            // fixed to false here, so callers cannot narrow the list through this provider.
            req.SelectableOnly = false;

            string postData = JsonConvert.SerializeObject(req);
            string url = string.Format("{0}{1}",
                PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.AccountSPointProfiles),
                topContainer);
            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            List<SPointProfile> obj = null;
            if (response.RequestCompleted)
            {
                obj = JsonConvert.DeserializeObject<List<SPointProfile>>(response.Content);
            }

            this.OnRequestComplete(response.StatusCode, obj);
        }
    }
}
