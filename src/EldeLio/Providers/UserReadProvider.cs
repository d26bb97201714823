/*
 * Reads one user by key. The key is sent in the URL with an empty body on a pool thread, and the
 * parsed HBUser, or null, comes back through the completion callback.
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
	public class UserReadProvider : ProviderBase<HBUser>
	{
		public void RunAsync(long userPKey)
		{
			ThreadPool.QueueUserWorkItem(obj => PerformWork(userPKey));
		}

		private void PerformWork(long userPKey)
		{			
			// Build request on fly
			// No need to serialize it
			string jsonOut = null;	
			
			// Make the request
            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.UserRead) + userPKey;
            // The user key is appended as decimal text, so key 15 adds "15" to the end of the base
            // URL.
            POSTRequestResults result = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonOut, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
			
			// Process errors
			if (result.Exc != null)
				OnFeedback(FeedbackEventType.Err, result.Exc.Message);
			
			// Process results
			HBUser respData = null;
			// HBUser is parsed only when the request completed; otherwise null is passed with the
			// status code.
			if (result != null && result.RequestCompleted)
				respData = JsonConvert.DeserializeObject<HBUser>(result.Content);
			
			// Raise complete event
			OnRequestComplete(result.StatusCode, respData);
		}
	}
}
