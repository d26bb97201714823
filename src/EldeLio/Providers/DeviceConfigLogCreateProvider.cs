/*
 * Creates a device configuration log entry on the portal from a pool thread. The request object is
 * serialized as JSON and posted, and a transport exception is passed to OnFeedback. The server's
 * create response, or null, goes to OnRequestComplete with the status code.
 */
using System.Threading;
using Newtonsoft.Json;
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.AdminObjects;
using EldeLio.Utils;

namespace EldeLio.Providers
{
    public class DeviceConfigLogCreateProvider : ProviderBase<DeviceConfigLogCreateResponseData>
    {
        public DeviceConfigLogCreateProvider()
        {

        }
        public void RunAsync(DeviceConfigLogCreateRequestData req)
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(req); }, null);
        }

        private void PerformWork(DeviceConfigLogCreateRequestData req)
        {
            // Serialization happens on the worker thread, so changes the caller makes to req after
            // RunAsync may be part of what is sent.
            string postData = JsonConvert.SerializeObject(req);
            string url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.DeviceConfigLogCreate);

            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            DeviceConfigLogCreateResponseData obj = null;
            if (response.RequestCompleted)
            {
                obj = JsonConvert.DeserializeObject<DeviceConfigLogCreateResponseData>(response.Content);
            }

            this.OnRequestComplete(response.StatusCode, obj);
        }
    }
}
