/*
 * Requests data ranges from the portal in the background. The request is serialized with a fixed
 * date format and posted with the session token. Any error is raised through OnFeedback, and then
 * the parsed DataRangesReadResponse, or null, is delivered with the status code through
 * OnRequestComplete.
 */
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.AdminObjects;
using EldeLio.Utils;

namespace EldeLio.Providers
{
    public class DataRangesProvider : ProviderBase<DataRangesReadResponse>
    {

        public DataRangesProvider()
        {

        }

        public void RunAsync(DataRangesReadRequest req)
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(req); }, null);
        }

        private void PerformWork(DataRangesReadRequest req)
        {
            // Dates are written as yyyy-MM-ddTHH:mm:ss, so a time of 14:05:09.750 is sent as
            // ...T14:05:09, dropping fractions of a second and any time-zone suffix.
            string postData = JsonConvert.SerializeObject(req, new JsonConverter[] { new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-ddTHH:mm:ss" } });
            string url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.DataRangesRead);

            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            DataRangesReadResponse obj = null;
            if (response.RequestCompleted)
            {
                obj = JsonConvert.DeserializeObject<DataRangesReadResponse>(response.Content);
            }

            this.OnRequestComplete(response.StatusCode, obj);
        }
    }
}
