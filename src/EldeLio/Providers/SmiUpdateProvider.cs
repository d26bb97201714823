/*
 * Sends an update request as JSON on a pool thread. Failures are reported as error feedback, and
 * the parsed update response, or null, goes to the completion callback.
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
	public class SmiUpdateProvider : ProviderBase<SmiUpdateResponseData>
	{
		public void RunAsync(SmiUpdateRequestData req)
		{
			ThreadPool.QueueUserWorkItem(obj => PerformWork(req));
		}

		private void PerformWork(SmiUpdateRequestData req)
		{			
			// Default serializer settings are used here, unlike the indented ISO-dated output of
			// the log providers.
			string jsonOut = JsonConvert.SerializeObject(req);
			
			// Make the request
			var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SmiUpdate);
            POSTRequestResults result = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonOut, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
			
			// Process errors
			if (result.Exc != null)
				OnFeedback(FeedbackEventType.Err, result.Exc.Message);
			
			// Process results
			SmiUpdateResponseData respData = null;
			// A request that sets Exc can still reach this point, so both the feedback and the
			// completion callbacks may fire for one call.
			if (result.RequestCompleted)
				respData = JsonConvert.DeserializeObject<SmiUpdateResponseData>(result.Content);
			
			// Raise complete event
			OnRequestComplete(result.StatusCode, respData);
		}
	}
}
