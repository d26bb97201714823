/*
 * Posts one point object as JSON to the portal's update URL on a thread-pool thread and hands back
 * the parsed update response through OnRequestComplete.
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
    public class SPointUpdateProvider : ProviderBase<SPointUpdateResponseData>
	{
        public void RunAsync(SPoint sp)
		{
			ThreadPool.QueueUserWorkItem(obj => PerformWork(sp));
		}

		private void PerformWork(SPoint sp)
		{			
			string jsonOut = JsonConvert.SerializeObject(sp);
			
			// Make the request
			var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SPointUpdate);
            // An exception only raises an error feedback; it does not end the method, so the
            // completion callback is still raised, with null data whenever RequestCompleted is
            // false.
            POSTRequestResults result = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonOut, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
			
			// Process errors
			if (result.Exc != null)
				OnFeedback(FeedbackEventType.Err, result.Exc.Message);
			
			// Process results
            SPointUpdateResponseData respData = null;
			if (result.RequestCompleted)
                respData = JsonConvert.DeserializeObject<SPointUpdateResponseData>(result.Content);
			
			// Raise complete event
			OnRequestComplete(result.StatusCode, respData);
		}
	}
}
