/*
 * Fetches the temperature history of one point between two dates. The work runs on a pool thread,
 * the point id is sent both in the JSON body and in the URL, and the result comes back as a list
 * of temperatures or null.
 */
using System;
using System.Threading;

using EldeLio.Models.RptObjects;
using EldeLio.Utils;
using EldeLio.Models;
using Newtonsoft.Json;
using EldeLio.Http;
using EldeLio.Events;
using System.Collections.Generic;

namespace EldeLio.Providers
{
    public class TempHistBySPointProvider : ProviderBase<List<SPTemperature>>
	{
		public void RunAsync(long spId, DateTime sDate, DateTime eDate)
		{
            ThreadPool.QueueUserWorkItem(obj => PerformWork(spId,sDate,eDate));
		}

        private void PerformWork(long spId, DateTime sDate, DateTime eDate)
		{
            // The same point id also goes onto the URL below, so the body and the path always
            // carry the same id.
            TempHistBySPointRequestData request = new TempHistBySPointRequestData 
            {
                SPid = spId,
                StartDate = sDate,
                EndDate = eDate
            };
            string jsonOut = JsonConvert.SerializeObject(request);
			
			// Make the request
            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.TempHistBySPoint) + spId;
            // With default settings the start and end dates use Json.NET's default ISO format, not
            // the truncated format of the log providers.
            POSTRequestResults result = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonOut, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

			// Process errors
			if (result.Exc != null)
				OnFeedback(FeedbackEventType.Err, result.Exc.Message);
			
			// Process results
            List<SPTemperature> respData = null;
			if (result.RequestCompleted)
                respData = JsonConvert.DeserializeObject<List<SPTemperature>>(result.Content);
			
			// Raise complete event
			OnRequestComplete(result.StatusCode, respData);
		}
	}
}
