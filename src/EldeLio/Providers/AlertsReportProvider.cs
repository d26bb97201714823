/*
 * Runs an alerts report query in the background. The filter is serialized and posted to the alerts
 * report endpoint, and errors surface through OnFeedback. The resulting alert list, or null, is
 * delivered with the status code through OnRequestComplete.
 */
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;


namespace EldeLio.Providers
{
    public class AlertsReportProvider : ProviderBase<List<Alert>>
    {
        public AlertsReportProvider()
        {

        }

        public void RunAsync(AlertsFilter req)
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(req); }, null);
        }

        private void PerformWork(AlertsFilter req)
        {
            string postData = JsonConvert.SerializeObject(req);
            string url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.AlertsReportRead);

            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            // A feedback error does not stop the method; the completion below is still raised, so
            // listeners may see both an error and a completion for one call.
            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            List<Alert> obj = null;
            if (response.RequestCompleted)
            {
                obj = JsonConvert.DeserializeObject<List<Alert>>(response.Content);
            }

            this.OnRequestComplete(response.StatusCode, obj);
        }
    }
}
