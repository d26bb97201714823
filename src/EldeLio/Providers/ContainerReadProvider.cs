/*
 * Fetches a single container by id. The id is sent as a one-element JSON array and the reply is
 * parsed as a list. PerformWork, on a pool thread, unwraps the first returned container before
 * reporting it through OnRequestComplete.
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
    public class ContainerReadProvider : ProviderBase<HBContainer>
    {
        public ContainerReadProvider()
        {

        }

		public void RunAsync(long topContainer)
        {
            ThreadPool.QueueUserWorkItem(a => { PerformWork(topContainer); }, null);
        }

        private void PerformWork(long topContainer)
        {
            List<long> ids = new List<long>();
            ids.Add(topContainer);
            // For id 42 the body is the JSON array [42].
            string postData = JsonConvert.SerializeObject(ids);
            string url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.ContainerRead);


            var response = HttpUtils.ExecutePOSTRequestWithTimeout(url, postData, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (response.Exc != null)
            {
                this.OnFeedback(FeedbackEventType.Err, response.Exc.Message);
            }

            HBContainer obj = null;
            if (response.RequestCompleted && response != null)
            {
                var cons = JsonConvert.DeserializeObject<List<HBContainer>>(response.Content);
                // An empty or null list yields a null result; any containers past the first are
                // ignored.
                if (cons != null && cons.Count > 0)
                {
                    obj = cons[0];
                }
            }
            
            this.OnRequestComplete(response.StatusCode, obj);
        }
        
    }
}
