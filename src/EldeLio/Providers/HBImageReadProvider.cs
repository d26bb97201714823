/*
 * Loads a list of images from the portal. The request is serialized with default Json.NET settings
 * and posted on a pool thread with the session token. The body is parsed as a JSON array into a
 * list, which is handed to RequestComplete.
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
    public class HBImageReadProvider : ProviderBase<List<HBImage>>
    {
        public void RunAsync(HBImageReadRequest req)
        {
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(req); });
        }

        private void PerformWork(HBImageReadRequest req)
        {
            var jsonReq = JsonConvert.SerializeObject(req);
            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.HBImage);
            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonReq, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);

            // A null list means the request did not complete or the content was JSON null, while
            // an empty JSON array gives an empty list.
            List<HBImage> exist = null;
            if (requestResults.RequestCompleted)
            {
                exist = JsonConvert.DeserializeObject<List<HBImage>>(requestResults.Content);
            }

            OnRequestComplete(requestResults.StatusCode, exist);
        }
    }
}
