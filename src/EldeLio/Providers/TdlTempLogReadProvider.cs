/*
 * Reads temperature log data. It serializes the request as indented JSON with a fixed date format,
 * posts it on a pool thread, and returns the parsed log response, or null, through the completion
 * callback.
 */
using System.Threading;

using EldeLio.Models.Tdl;
using EldeLio.Utils;
using EldeLio.Models;
using Newtonsoft.Json;
using EldeLio.Http;
using EldeLio.Events;

namespace EldeLio.Providers
{
	public class TdlTempLogReadProvider : ProviderBase<TdlLogReadResponseData>
	{
		public void RunAsync(TdlLogReadRequestData req)
		{
			ThreadPool.QueueUserWorkItem(obj => PerformWork(req));
		}

		private void PerformWork(TdlLogReadRequestData req)
		{			
			// Dates are written with pattern yyyy-MM-ddTHH:mm:ss, so a time of 15:04:05.678 is
			// sent as T15:04:05, with no milliseconds and no time-zone suffix.
			string jsonOut = JsonConvert.SerializeObject(req, Formatting.Indented, 
			                                             new JsonConverter [] { new Newtonsoft.Json.Converters.IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-ddTHH:mm:ss" }});

			// Make the request
			var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.TdlLogRead);
            POSTRequestResults result = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonOut, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
			
			// Process errors
			if (result.Exc != null)
				OnFeedback(FeedbackEventType.Err, result.Exc.Message);
			
			// Process results
			TdlLogReadResponseData respData = null;
			if (result.RequestCompleted)
				respData = JsonConvert.DeserializeObject<TdlLogReadResponseData>(result.Content);
			
			// Raise complete event
			OnRequestComplete(result.StatusCode, respData);
		}
	}
}
