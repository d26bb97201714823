/*
 * Reads automated points by posting a serialized request object on a pool thread and returning the
 * deserialized response, or null, to OnRequestComplete.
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
	public class TdlAutomatedSPointsReadProvider : ProviderBase<TdlAutomatedSPointsReadResponse>
	{
		public void RunAsync(TdlAutomatedSPointsReadRequest req)
		{
			ThreadPool.QueueUserWorkItem(obj => PerformWork(req));
		}

		private void PerformWork(TdlAutomatedSPointsReadRequest req)
		{
			string jsonOut = JsonConvert.SerializeObject(req);

			// Make the request
			var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.TdlAutomatedSPointsRead);
            // Uses the same session token, timeout and POST helper as the other providers, so
            // their rules on errors and timeouts apply here too.
            POSTRequestResults result = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonOut, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
			
			// Process errors
			if (result.Exc != null)
				OnFeedback(FeedbackEventType.Err, result.Exc.Message);
			
			// Process results
			TdlAutomatedSPointsReadResponse respData = null;
			// Parsing happens only after a completed request; the completion callback fires
			// whatever the outcome.
			if (result.RequestCompleted)
				respData = JsonConvert.DeserializeObject<TdlAutomatedSPointsReadResponse>(result.Content);
			
			// Raise complete event
			OnRequestComplete(result.StatusCode, respData);
		}
	}
}
