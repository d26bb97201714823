/*
 * Reads one install image by key. The key is appended to the read endpoint URL instead of being
 * sent in a body, and the POST carries only the session token. The result is parsed and reported
 * through RequestComplete on the pool thread.
 */
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.AdminObjects;
using EldeLio.Utils;
using Newtonsoft.Json;
using System.Threading;

namespace EldeLio.Providers
{
    public class InstallImageReadProvider : ProviderBase<InstallImage>
    {
        public void RunAsync(long pKey)
        {
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(pKey); });
        }

        private void PerformWork(long pKey)
        {
            //request body parameter is not used, Authorization is the token
            string jsonReq = null;
            // No separator is added here: key 42 appends just the text 42, so the key lands
            // directly after whatever the base URL ends with.
            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.InstallImageRead) + pKey;
            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonReq, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);

            InstallImage exist = null;
            if (requestResults.RequestCompleted && requestResults != null)
            {
                exist = JsonConvert.DeserializeObject<InstallImage>(requestResults.Content);
            }

            OnRequestComplete(requestResults.StatusCode, exist);
        }
    }
}
