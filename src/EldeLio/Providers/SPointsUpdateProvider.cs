/*
 * Posts a points-update request object as JSON on a thread-pool thread, then reports errors
 * through OnFeedback and the parsed response, or null, through OnRequestComplete.
 */
using System.Threading;

using EldeLio.Models.AdminObjects;
using EldeLio.Utils;
using EldeLio.Models;
using Newtonsoft.Json;
using EldeLio.Http;
using EldeLio.Events;

namespace EldeLio.Providers
{
    public class SPointsUpdateProvider : ProviderBase<SPointsUpdateResponseData>
	{
        /// <summary>
        /// Returns before any network work starts, so the outcome can only be seen through the
        /// callbacks, which run on the pool thread.
        /// </summary>
        public void RunAsync(SPointsUpdateRequestData req)
		{
			ThreadPool.QueueUserWorkItem(obj => PerformWork(req));
		}

        private void PerformWork(SPointsUpdateRequestData req)
		{			
			string jsonOut = JsonConvert.SerializeObject(req);
			
			// Make the request
			var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SPointsUpdate);
            POSTRequestResults result = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonOut, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
			
			// Process errors
			if (result.Exc != null)
				OnFeedback(FeedbackEventType.Err, result.Exc.Message);
			
			// Process results
            SPointsUpdateResponseData respData = null;
			// The body is parsed only when RequestCompleted is true; otherwise null goes to
			// OnRequestComplete together with the status code.
			if (result.RequestCompleted)
                respData = JsonConvert.DeserializeObject<SPointsUpdateResponseData>(result.Content);
			
			// Raise complete event
			OnRequestComplete(result.StatusCode, respData);
		}
	}
}
