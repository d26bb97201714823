/*
 * Requests a temperature audit for a set of points. RunAsync takes a date, a list of point keys
 * and an optional hour limit, and PerformWork packs these into a request object on a pool thread,
 * posts it as JSON and returns the list of temperatures, or null, through OnRequestComplete.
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
	public class TempAuditBySPointProvider : ProviderBase<List<SPTemperature>>
	{
        /// <summary>
        /// maxHours defaults to 0, and that value is sent as it is; this method gives it no special
        /// meaning.
        /// </summary>
        public void RunAsync(DateTime reqDdate, List<long> spPKeyList, int maxHours = 0)
		{
            ThreadPool.QueueUserWorkItem(obj => PerformWork(reqDdate, spPKeyList,maxHours));
		}

        private void PerformWork(DateTime reqDdate, List<long> spPKeyList, int maxHours)
		{			
            // The request is built inside the work item from the captured arguments, so it
            // reflects the list's contents when the pool thread runs, not when RunAsync was
            // called.
            TempAuditBySPointRequestData request = new TempAuditBySPointRequestData()
            {
                SPPkeyList = spPKeyList,
                ReqDate = reqDdate,
                MaxHours = maxHours
            };
            string jsonOut = JsonConvert.SerializeObject(request);
			
			// Make the request
            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.TempAuditBySPoint);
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
