/*
 * Fetches the account's device list from the portal in the background. RunAsync queues PerformWork
 * on the thread pool. PerformWork posts the serialized request with the session token, reports any
 * transport exception through OnFeedback, and then passes the status code and the deserialized
 * list, or null, to OnRequestComplete.
 */
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.AdminObjects;
using EldeLio.Utils;

namespace EldeLio.Providers
{
    public class AccountDevicesProvider : ProviderBase<List<AccountDevice>>
    {
        public AccountDevicesProvider()
        {

        }
		
		/// <summary>
		/// Returns at once; the result arrives later through OnRequestComplete, which is called
		/// from a thread-pool thread rather than from the caller's thread.
		/// </summary>
		public void RunAsync(AccountDeviceRequestData req)
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(req); }, null);
        }

        private void PerformWork(AccountDeviceRequestData req)
        {
            string postData = JsonConvert.SerializeObject(req);
            string url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.AccountDevicesRead);

            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            List<AccountDevice> obj = null;
            if (response.RequestCompleted)
            {
                obj = JsonConvert.DeserializeObject<List<AccountDevice>>(response.Content);
            }

            this.OnRequestComplete(response.StatusCode, obj);
        }
    }
}
