/*
 * Reads point images from the portal in the background. RunAsync queues PerformWork on the thread
 * pool and returns at once, so the result comes back only through the base class's feedback and
 * completion callbacks, and these run on a pool thread, not on the caller's thread.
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
	public class SPointImagesReadProvider : ProviderBase<SPointImagesReadResponse>
	{
		public void RunAsync(SPointImagesReadRequest req)
		{
			ThreadPool.QueueUserWorkItem(obj => PerformWork(req));
		}

		private void PerformWork(SPointImagesReadRequest req)
		{			
			string jsonOut = JsonConvert.SerializeObject(req);
			
			// Make the request
			var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SPointImagesRead);
            // The session token and timeout are read from shared library state when the work item
            // runs, not when RunAsync was called.
            POSTRequestResults result = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonOut, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
			
			// Process errors
			if (result.Exc != null)
				OnFeedback(FeedbackEventType.Err, result.Exc.Message);
			
			// Process results
            SPointImagesReadResponse respData = null;
			if (result.RequestCompleted)
				respData = JsonConvert.DeserializeObject<SPointImagesReadResponse>(result.Content);
			
			// Raise complete event
			OnRequestComplete(result.StatusCode, respData);
		}
	}
}
