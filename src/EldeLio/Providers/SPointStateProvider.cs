/*
 * Fetches the state of one point by id on a thread-pool thread and passes the parsed result, or
 * null, to OnRequestComplete.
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
	public class SPointStateProvider : ProviderBase<SPointState>
	{
		public void RunAsync(long id)
		{
			ThreadPool.QueueUserWorkItem(obj => PerformWork(id));
		}

		private void PerformWork(long id)
		{			
			// Build request on fly
			// No need to serialize it
			string jsonOut = null;	
			
			// Make the request
			var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SPointState)   + id;
            // The id is appended to the base URL as decimal text with no separator added here, so
            // id 42 adds "42"; the POST body is null.
            POSTRequestResults result = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonOut, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
			
			// Process errors
			if (result.Exc != null)
				OnFeedback(FeedbackEventType.Err, result.Exc.Message);
			
			// Process results
			SPointState respData = null;
			// When the request does not complete, respData stays null, but the completion callback
			// still fires with the status code.
			if (result.RequestCompleted)
				respData = JsonConvert.DeserializeObject<SPointState>(result.Content);
			
			// Raise complete event
			OnRequestComplete(result.StatusCode, respData);
		}
	}
}
