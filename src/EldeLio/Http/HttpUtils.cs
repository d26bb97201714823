using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace EldeLio.Http
{
    /// <summary>
    /// Result of a portal POST: StatusCode is the HTTP status, or -1 when no connection was made;
    /// Exc holds a transport error, time-out or a reply that is not JSON; RequestCompleted is set
    /// only when a 200 JSON reply was read whole, and Content holds its text.
    /// </summary>
    public class POSTRequestResults
    {
        public int StatusCode { get; set; } = -1;
        public Exception Exc { get; set; }
        public bool RequestCompleted { get; set; }
        public string Content { get; set; }
    }

    public static class HttpUtils
    {
        private static readonly HttpClient m_client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        public class PostResponse
        {
            public byte[] Response { get; set; }
        }

        /// <summary>
        /// Blocking JSON POST that never throws. A null or empty body sends none, and a non-empty
        /// token goes in the Authorization header.
        /// </summary>
        public static POSTRequestResults ExecutePOSTRequestWithTimeout(string url, string postData, string authToken, int timeoutSec)
        {
            var result = new POSTRequestResults();
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = new StringContent(postData ?? "", Encoding.UTF8, "application/json");
                if (!string.IsNullOrEmpty(authToken))
                    request.Headers.TryAddWithoutValidation("Authorization", authToken);
                using (var response = SendAsync(request, timeoutSec).GetAwaiter().GetResult())
                {
                    result.StatusCode = (int)response.StatusCode;
                    string content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (result.StatusCode == 200)
                    {
                        // The providers parse Content unguarded on a pool thread, so a reply that
                        // is not JSON is reported here instead.
                        if (content.Length > 0)
                            Newtonsoft.Json.Linq.JToken.Parse(content);
                        result.Content = content;
                        result.RequestCompleted = true;
                    }
                }
            }
            catch (Exception ex)
            {
                result.Exc = ex;
            }
            return result;
        }

        /// <summary>
        /// Binary POST; the reply's bytes, or a null Response when the post failed or was refused.
        /// </summary>
        public static async Task<PostResponse> WebRequestPostAsync(string url, byte[] data, int timeoutSec)
        {
            var result = new PostResponse();
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = new ByteArrayContent(data ?? new byte[0]);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                using (var response = await SendAsync(request, timeoutSec).ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                        result.Response = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                result.Response = null;
            }
            return result;
        }

        private static async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, int timeoutSec)
        {
            using (var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeoutSec > 0 ? timeoutSec : 100)))
            {
                try
                {
                    return await m_client.SendAsync(request, cts.Token).ConfigureAwait(false);
                }
                catch (TaskCanceledException)
                {
                    throw new TimeoutException("No reply within " + timeoutSec + " s");
                }
            }
        }
    }
}
