/*
 * Loads the containers under a given top container. The container key is sent in the URL rather
 * than a body, and the JSON array that comes back is turned straight into a List of HBContainer.
 */
using System.Threading;

using EldeLio.Models.AdminObjects;
using EldeLio.Utils;
using EldeLio.Models;
using Newtonsoft.Json;
using EldeLio.Http;
using EldeLio.Events;
using System.Collections.Generic;

namespace EldeLio.Providers
{
	public class SubContainersReadProvider : ProviderBase<List<HBContainer>>
	{
		public void RunAsync(long topContainer)
		{
			ThreadPool.QueueUserWorkItem(obj => PerformWork(topContainer));
		}

		private void PerformWork(long topContainer)
		{			
			// Build request on fly
			// No need to serialize it
			string jsonOut = null;	
			
			// Make the request
			var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SubContainersRead) + topContainer;
            // The key is added to the base URL as its decimal text, for example 7 adds "7", and
            // the POST body is null.
            POSTRequestResults result = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonOut, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
			
			// Process errors
			if (result.Exc != null)
				OnFeedback(FeedbackEventType.Err, result.Exc.Message);
			
			// Process results
			List<HBContainer> respData = null;
			// The list is null, not empty, when the request did not complete, so callers must
			// check for null.
			if (result.RequestCompleted)
				respData = JsonConvert.DeserializeObject<List<HBContainer>>(result.Content);
			
			// Raise complete event
			OnRequestComplete(result.StatusCode, respData);
		}
	}
}
