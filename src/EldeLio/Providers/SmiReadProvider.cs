/*
 * Reads an Smi record from the portal on a pool thread, and unlike the sibling providers it guards
 * the parse step. Transport exceptions and unparseable content both surface as error feedback.
 * RequestComplete is raised afterwards with the status code and the parsed response, or null.
 */
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;
using Newtonsoft.Json;
using System;
using System.Threading;

namespace EldeLio.Providers
{
    public class SmiReadProvider : ProviderBase<SmiReadResponseData>
    {
        public void RunAsync(SmiReadRequestData req)
        {
            ThreadPool.QueueUserWorkItem(delegate { PerformWork(req); });
        }

        private void PerformWork(SmiReadRequestData req)
        {
            // Serialized with default Json.NET settings, so any dates in the request keep the
            // default ISO 8601 form.
            var jsonReq = JsonConvert.SerializeObject(req);

            var url = PortalUrlBuilder.GetUrl(PortalUrlBuilder.PortalUrls.SmiRead);

            // Sends the cached session token as the authorization, so a sign-in must already have
            // stored one.
            var requestResults = HttpUtils.ExecutePOSTRequestWithTimeout(url, jsonReq, LibCache.SessionToken.ToString(), LibSettings.HttpTimeoutSec);

            if (requestResults.Exc != null)
                OnFeedback(FeedbackEventType.Err, requestResults.Exc.Message);

            SmiReadResponseData exist = null;
            if (requestResults.RequestCompleted)
            {
                // Unparseable content is reported as an error feedback and leaves the result null,
                // so RequestComplete still fires instead of the work item throwing.
                try
                {
                    exist = JsonConvert.DeserializeObject<SmiReadResponseData>(requestResults.Content);
                }
                catch (Exception e)
                {
                    OnFeedback(FeedbackEventType.Err, e.Message);
                }
            }

            OnRequestComplete(requestResults.StatusCode, exist);
        }
    }
}
