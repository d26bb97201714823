/*
 * Reads a list of records by posting the serialized request to the SmisRead portal URL on a pool
 * thread, and delivers the parsed response or null through OnRequestComplete.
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
	public class SmisReadProvider : ProviderBase<SmisReadResponseData>
	{
		public void RunAsync(SmisReadRequestData req)
		{
			ThreadPool.QueueUserWorkItem(obj => PerformWork(req));
		}

		private void PerformWork(SmisReadRequestData req)
		{			
			string jsonOut = JsonConvert.SerializeObject(req);
			
			// Make the request
			var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SmisRead);
            // The call blocks the pool thread for up to the configured timeout, and RunAsync has
            // already returned to its caller.
            POSTRequestResults result = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonOut, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
			
			// Process errors
			if (result.Exc != null)
				OnFeedback(FeedbackEventType.Err, result.Exc.Message);
			
			// Process results
			SmisReadResponseData respData = null;
			if (result.RequestCompleted)
				respData = JsonConvert.DeserializeObject<SmisReadResponseData>(result.Content);
			
			// Raise complete event
			OnRequestComplete(result.StatusCode, respData);
		}
	}
}
