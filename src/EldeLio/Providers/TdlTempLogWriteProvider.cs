/*
 * Writes temperature log entries. It sends the request as indented JSON with a fixed date format
 * from a thread-pool thread, and passes the write response, or null, to OnRequestComplete.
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
	public class TdlTempLogWriteProvider : ProviderBase<TdlLogWriteResponseData>
	{
		public void RunAsync(TdlLogWriteRequestData req)
		{
			ThreadPool.QueueUserWorkItem(obj => PerformWork(req));
		}

		private void PerformWork(TdlLogWriteRequestData req)
		{			
			// The ISO converter drops fractional seconds and any offset or Z marker, so for
			// example 08:30:00.250 is sent as T08:30:00 and the server sees local clock time only.
			string jsonOut = JsonConvert.SerializeObject(req, Formatting.Indented, 
			                                             new JsonConverter [] { new Newtonsoft.Json.Converters.IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-ddTHH:mm:ss" }});

			// Make the request
			var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.TdlLogWrite);
            POSTRequestResults result = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonOut, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);
			
			// Process errors
			if (result.Exc != null)
				OnFeedback(FeedbackEventType.Err, result.Exc.Message);
			
			// Process results
			TdlLogWriteResponseData respData = null;
			if (result.RequestCompleted)
				respData = JsonConvert.DeserializeObject<TdlLogWriteResponseData>(result.Content);
			
			// Raise complete event
			OnRequestComplete(result.StatusCode, respData);
		}
	}
}
