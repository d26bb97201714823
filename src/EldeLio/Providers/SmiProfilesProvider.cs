/*
 * Loads the list of Smi profiles. A pool thread posts the serialized request with the session
 * token and parses the body as a JSON array into a list of profiles. It raises RequestComplete
 * with that list, or null, and the HTTP status code.
 */
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.AdminObjects;
using EldeLio.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading;

namespace EldeLio.Providers
{
    public class SmiProfilesProvider : ProviderBase<List<SmiProfile>>
    {
        public void RunAsync(SmiProfilesRequestData req)
        {
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(req); });
        }

        private void PerformWork(SmiProfilesRequestData req)
        {
            var jsonReq = JsonConvert.SerializeObject(req);

            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SmiProfilesRead);

            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonReq, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);

            List<SmiProfile> exist = null;
            if (requestResults.RequestCompleted)
            {
                // The content must be a JSON array, because a single object here would not
                // deserialize into the list.
                exist = JsonConvert.DeserializeObject<List<SmiProfile>>(requestResults.Content);
            }

            OnRequestComplete(requestResults.StatusCode, exist);
        }
    }
}
