/*
 * Reads source data by serializing the request, posting it on a thread-pool thread and raising
 * completion with the deserialized response, or with null when the request did not complete.
 */
using System.Threading;

using EldeLio.Models.SrcObjects;
using EldeLio.Utils;
using EldeLio.Models;
using Newtonsoft.Json;
using EldeLio.Http;
using EldeLio.Events;

namespace EldeLio.Providers
{
	public class SourceDataReadProvider : ProviderBase<SourceDataResponse>
	{
		public void RunAsync(SourceDataRequest req)
		{
			ThreadPool.QueueUserWorkItem(obj => PerformWork(req));
		}

		private void PerformWork(SourceDataRequest req)
		{			
			string jsonOut = JsonConvert.SerializeObject(req);
			
			// Make the request
			var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SourceDataRead);
            POSTRequestResults result = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonOut, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
			
			// Process errors
			if (result.Exc != null)
				OnFeedback(FeedbackEventType.Err, result.Exc.Message);
			
			// Process results
			SourceDataResponse respData = null;
			// StatusCode is passed along in every case, so handlers can tell a failed call from
			// one that completed.
			if (result.RequestCompleted)
				respData = JsonConvert.DeserializeObject<SourceDataResponse>(result.Content);
			
			// Raise complete event
			OnRequestComplete(result.StatusCode, respData);
		}
	}
}
