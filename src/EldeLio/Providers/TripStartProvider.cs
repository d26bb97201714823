/*
 * Starts a trip by posting a start request to the SmiStart portal URL on a thread-pool thread, and
 * passes the parsed start response, or null, to OnRequestComplete.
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
	public class TripStartProvider : ProviderBase<SmiStartResponseData>
	{
		public void RunAsync(SmiStartRequestData req)
		{
			ThreadPool.QueueUserWorkItem(obj => PerformWork(req));
		}

		private void PerformWork(SmiStartRequestData req)
		{			
			string jsonOut = JsonConvert.SerializeObject(req);
			
			// Make the request
			var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SmiStart);
            // As in the other providers, an exception becomes an error feedback, and the
            // completion callback still follows.
            POSTRequestResults result = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonOut, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
			
			// Process errors
			if (result.Exc != null)
				OnFeedback(FeedbackEventType.Err, result.Exc.Message);
			
			// Process results
			SmiStartResponseData respData = null;
			if (result.RequestCompleted)
				respData = JsonConvert.DeserializeObject<SmiStartResponseData>(result.Content);
			
			// Raise complete event
			OnRequestComplete(result.StatusCode, respData);
		}
	}
}
