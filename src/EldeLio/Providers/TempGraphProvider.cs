/*
 * Fetches temperature graph data by serializing the request object, posting it on a pool thread
 * and raising completion with the parsed graph response, or with null when the call did not
 * complete.
 */
using System.Threading;

using EldeLio.Models.RptObjects;
using EldeLio.Utils;
using EldeLio.Models;
using Newtonsoft.Json;
using EldeLio.Http;
using EldeLio.Events;

namespace EldeLio.Providers
{
    public class TempGraphProvider : ProviderBase<TempGraphResponseData>
	{
		public void RunAsync(TempGraphRequestData req)
		{
			ThreadPool.QueueUserWorkItem(obj => PerformWork(req));
		}

		private void PerformWork(TempGraphRequestData req)
		{			
			string jsonOut = JsonConvert.SerializeObject(req);
			
			// Make the request
            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.TempGraph);
            // Errors reported here do not cancel the completion callback; handlers should expect
            // null data paired with a failure status.
            POSTRequestResults result = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonOut, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
			
			// Process errors
			if (result.Exc != null)
				OnFeedback(FeedbackEventType.Err, result.Exc.Message);
			
			// Process results
            TempGraphResponseData respData = null;
			if (result.RequestCompleted)
                respData = JsonConvert.DeserializeObject<TempGraphResponseData>(result.Content);
			
			// Raise complete event
			OnRequestComplete(result.StatusCode, respData);
		}
	}
}
