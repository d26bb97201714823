/*
 * Wraps an HTTP service behind one shared HttpClient. Each public method builds a URL from the
 * host and sends a GET or a PUT through GetAuthenticatedData or PutAuthenticatedData; Login
 * instead posts directly. Most methods then deserialize the body into a typed object placed in
 * data. Calls depend on state left by earlier calls: Login stores the bearer token that every
 * later request sends, GetUserProfile sets the active location that the routine, task and history
 * URLs embed, and GetUserLocationCodes fills LocationCodes. Failures come back in status, which
 * carries Success, the HTTP code and a message prefixed with a short endpoint symbol.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using EldeLio.Utils;

namespace ZalveRix.Obnolia2
{
    public class Obnolia2Endpoints
    {
        /// <summary>
        /// Outcome of one call. The constructor's defaults mean failure, and StatusCode stays -1
        /// when no HTTP response arrived, for example when the request threw before any reply.
        /// </summary>
        public class Obnolia2Status
        {
            public bool Success { get; set; }
            public int StatusCode { get; set; }
            public string ErrorMessage { get; set; }
            public Obnolia2Status()
            {
                Success = false;
                StatusCode = -1;
                ErrorMessage = String.Empty;
            }
        }

        /// <summary>
        /// Result handed to callers; data is typed object, so callers cast it to the type the
        /// method deserialized, such as List&lt;Obnolia2TemperatureLogEntry&gt;. In GetTaskLogId it
        /// is a long on every path.
        /// </summary>
        public class Obnolia2EndpointResponse
        {
            public object data { get; set; } = null;
            public Obnolia2Status status { get; set; } = new Obnolia2Status();
        }

        /// <summary>
        /// Result of the GET and PUT helpers: the headers are kept so callers can read Location,
        /// and content holds the unparsed body only on success.
        /// </summary>
        public class Obnolia2EndpointRawResponse
        {
            public HttpResponseHeaders headers { get; set; } = null;
            public string content { get; set; } = null;
            public Obnolia2Status status { get; set; } = new Obnolia2Status();
        }

        /// <summary>
        /// One client is reused by every call, so its DefaultRequestHeaders are shared state:
        /// headers set by one call stay in place for the next unless that call rewrites them.
        /// </summary>
        private readonly HttpClient m_client;

        /// <summary>
        /// Media type sent in the Accept header on every request, fixing the response format
        /// version.
        /// </summary>
        private const string V1 = "application/vnd.fw-v1+json";

        /// <summary>
        /// Default base URL, replaced by SetHost. Every endpoint path is appended to it with no
        /// separator added, so a host ending in a slash would produce a double slash.
        /// </summary>
        private string m_host = "https://obnolia-demo.example";
        /// <summary>
        /// Bearer token from Login; it is empty until a login succeeds and is sent unchanged on
        /// every request.
        /// </summary>
        private string m_token;
        private DateTime m_tokenExpiration;
        /// <summary>
        /// Location id inserted into the routine, task-log and history URLs; it is zero until
        /// GetUserProfile or SetActiveLocation sets it.
        /// </summary>
        private long m_activeLocation;

        /// <summary>
        /// Sent as Accept-Language on GET requests only; a blank or null value removes the header
        /// instead.
        /// </summary>
        public string AcceptLanguage { get; set; } = "en-ca,en";

        private readonly JsonSerializerSettings JsonSettings;

        public List<Obnolia2LocationCode> LocationCodes { get; private set; }
        
        public Obnolia2Endpoints()
        {
            m_client = new HttpClient();
            // Caps a buffered response at 256000 bytes; a larger body makes the request fail, and
            // the helpers catch that failure and report it as an error message.
            m_client.MaxResponseContentBufferSize = 256000;
            m_client.DefaultRequestHeaders.Add("Accept", V1);

            m_token = string.Empty;
            m_activeLocation = 0;

            JsonSettings = BuildSafeJsonSerializerSettings();
        }

        /// <summary>
        /// NullValueHandling.Ignore leaves properties at their defaults when the JSON holds null,
        /// and MissingMemberHandling.Ignore skips unknown fields. The Error handler marks every
        /// deserialization error as handled, so a bad value is skipped and parsing continues
        /// instead of throwing. It is public and static, so it can be used without an instance.
        /// </summary>
        public static JsonSerializerSettings BuildSafeJsonSerializerSettings()
        {
            return new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                Error = (se, ev) => 
                { 
                    ev.ErrorContext.Handled = true; 
                } 
            };
        }

        public void SetHost(string host)
        {
            m_host = host;
        }
        
        public string GetHost()
        {
            return m_host;
        }

        public void SetActiveLocation(long location)
        {
            m_activeLocation = location;
        }

        public long GetActiveLocation()
        {
            return m_activeLocation;
        }

        /// <summary>
        /// Sends an authenticated GET. The token and language are set on the shared client before
        /// each send, since a Login or a changed AcceptLanguage may have altered them. Non-2xx
        /// codes give Success false with the code in the message. Exceptions such as network
        /// errors, timeouts or an oversized body are caught and reported with endpointSymbol,
        /// leaving StatusCode at -1 if no response arrived.
        /// </summary>
        private async Task<Obnolia2EndpointRawResponse> GetAuthenticatedData(Uri uri, string endpointSymbol)
        {
            var resp = new Obnolia2EndpointRawResponse();

            try
            {
                m_client.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Bearer", m_token);
                // The header is removed first so repeated calls do not add a second
                // Accept-Language value.
                m_client.DefaultRequestHeaders.Remove("Accept-Language");
                if (!string.IsNullOrWhiteSpace(AcceptLanguage))
                {
                    m_client.DefaultRequestHeaders.Add("Accept-Language", AcceptLanguage);
                }

                var response = await m_client.GetAsync(uri);
                // Headers are kept even on failure, so callers such as GetTaskLogId can read them.
                resp.headers = response.Headers;

                resp.status.StatusCode = (int)response.StatusCode;

                if (response.IsSuccessStatusCode)
                {
                    resp.content = await response.Content.ReadAsStringAsync();
                    resp.status.Success = true;
                }
                else
                {
                    resp.status.ErrorMessage = String.Format("{0}: Server returned error code {1}",
                                                    endpointSymbol, resp.status.StatusCode);
                }
            }
            catch (Exception ex)
            {
                resp.status.ErrorMessage = String.Format("{0}: {1}", endpointSymbol, ex.Message);
            }

            return resp;
        }

        /// <summary>
        /// Same flow as GetAuthenticatedData, but sent as a PUT with a JSON body. It does not touch
        /// Accept-Language, so whatever value the last GET set is still sent. The timestamp goes
        /// into the x-clientrequesttime content header as a decimal number.
        /// </summary>
        private async Task<Obnolia2EndpointRawResponse> PutAuthenticatedData(Uri uri, string payload, long timestamp, string endpointSymbol)
        {
            Obnolia2EndpointRawResponse resp = new Obnolia2EndpointRawResponse();

            try
            {
                m_client.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Bearer", m_token);

                var content = new StringContent(payload, Encoding.UTF8, "application/json");
                content.Headers.Add("x-clientrequesttime", String.Format("{0}", timestamp));

                var response = await m_client.PutAsync(uri, content);
                resp.headers = response.Headers;

                resp.status.StatusCode = (int)response.StatusCode;

                if (response.IsSuccessStatusCode)
                {
                    resp.content = await response.Content.ReadAsStringAsync();
                    resp.status.Success = true;
                }
                else
                {
                    resp.status.ErrorMessage = String.Format("{0}: Server returned error code {1}",
                                                    endpointSymbol, resp.status.StatusCode);
                }
            }
            catch (Exception ex)
            {
                resp.status.ErrorMessage = String.Format("{0}: {1}", endpointSymbol, ex.Message);
            }

            return resp;
        }

        /// <summary>
        /// Requests a token with the password grant as a form-encoded POST. On success the access
        /// token replaces m_token, so every later request runs as this user. m_tokenExpiration is
        /// set to now plus expires_in, read as milliseconds. Errors from this method carry the GUP
        /// symbol.
        /// </summary>
        public async Task<Obnolia2EndpointResponse> Login(string userName, string password)
        {
            var resp = new Obnolia2EndpointResponse();
            
            try
            {
                Uri uri = new Uri(m_host + "/auth/oauth/token");
                // The current token is sent here too; before the first login it is the empty
                // string.
                m_client.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Bearer", m_token);

                // A null user name or password becomes empty, and each value is percent-escaped so
                // characters like & or = cannot split the form fields; for example, a&b becomes
                // a%26b.
                string postData = "username=" + Uri.EscapeDataString(userName ?? string.Empty) +
                                   "&password=" + Uri.EscapeDataString(password ?? string.Empty) +
                                   "&client_id=CLIENT_ID_PLACEHOLDER&grant_type=password&scope=read";
                StringContent content = new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded");
                
                var response = await m_client.PostAsync(uri, content);
                resp.status.StatusCode = (int)response.StatusCode;

                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    resp.data = JsonConvert.DeserializeObject<Obnolia2Authenticate>(data, JsonSettings);
                    resp.status.Success = true;

                    // If the body parses to null, this line throws and the catch reports failure,
                    // leaving m_token unchanged.
                    m_token = (resp.data as Obnolia2Authenticate).access_token;
                    m_tokenExpiration = DateTime.Now.AddMilliseconds((resp.data as Obnolia2Authenticate).expires_in);
                }
                else
                {
                    resp.status.ErrorMessage = String.Format("{0}: Server returned error code {1}",
                                                "GUP", resp.status.StatusCode);
                }
            }
            catch (Exception ex)
            {
                resp.status.Success = false;
                resp.status.ErrorMessage = "GUP : " + ex.Message;
            }

            return resp;
        }

        /// <summary>
        /// Reads the signed-in user's profile and makes its homeLocation the active location, so it
        /// runs after Login and before any call that embeds m_activeLocation.
        /// </summary>
        public async Task<Obnolia2EndpointResponse> GetUserProfile()
        {
            var resp = new Obnolia2EndpointResponse();

            try
            {
                Uri uri = new Uri(m_host + "/svc/service/user/me");
                var rawResp = await GetAuthenticatedData(uri, "GUP");
                // The raw status object itself is assigned, so its Success flag, code and message
                // pass through unchanged; the methods below repeat this pattern.
                if ((resp.status = rawResp.status).Success)
                {
                    resp.data = JsonConvert.DeserializeObject<Obnolia2UserProfile>(rawResp.content, JsonSettings);
                    m_activeLocation = (resp.data as Obnolia2UserProfile).homeLocation;
                }
            }
            catch (Exception ex)
            {
                resp.status.Success = false;
                resp.status.ErrorMessage = "GUP : " + ex.Message;
            }

            return resp;
        }

        /// <summary>
        /// Fetches one page of locations and caches it in LocationCodes, replacing any earlier
        /// page. Unlike the other reads, it parses with default settings, so a malformed value
        /// throws and is reported through the catch as ULC.
        /// </summary>
        public async Task<Obnolia2EndpointResponse> GetUserLocationCodes(int page = 1, int maxResults = 1000)
        {
            var resp = new Obnolia2EndpointResponse();

            try
            {
                Uri uri = new Uri(String.Format("{0}/svc/service/location?view=basic&results={1}&page={2}",
                                                m_host, maxResults, page));
                var rawResp = await GetAuthenticatedData(uri, "ULC");
                if ((resp.status = rawResp.status).Success)
                {
                    resp.data = JsonConvert.DeserializeObject<List<Obnolia2LocationCode>>(rawResp.content);
                    LocationCodes = resp.data as List<Obnolia2LocationCode>;
                }
            }
            catch (Exception ex)
            {
                resp.status.Success = false;
                resp.status.ErrorMessage = "ULC: " + ex.Message;
            }

            return resp;
        }

        /// <summary>
        /// Gets the routine for the active location on one day; the date goes into the path as
        /// yyyyMMdd, eight digits with no separators.
        /// </summary>
        public async Task<Obnolia2EndpointResponse> GetDailyRoutine(DateTime date)
        {
            var resp = new Obnolia2EndpointResponse();
            
            try
            {
                Uri uri = new Uri(String.Format("{0}/svc/service/routine/{1}/{2}",
                                                m_host, m_activeLocation, date.ToString("yyyyMMdd")));
                var rawResp = await GetAuthenticatedData(uri, "GDR");
                if ((resp.status = rawResp.status).Success)
                {
                    resp.data = JsonConvert.DeserializeObject<Obnolia2DailyRoutine>(rawResp.content, JsonSettings);
                }
            }
            catch (Exception ex)
            {
                resp.status.Success = false;
                resp.status.ErrorMessage = "GDR: " + ex.Message;
            }

            return resp;
        }

        /// <summary>
        /// Finds the log id for a task from the Location header of the response, not from its body.
        /// data starts as 0L, so it is a long on every path.
        /// </summary>
        public async Task<Obnolia2EndpointResponse> GetTaskLogId(DateTime date, long taskId)
        {
            var resp = new Obnolia2EndpointResponse();
            resp.data = 0L;
            
            try
            {
                Uri uri = new Uri(String.Format("{0}/svc/service/routine/{1}/{2}/task/{3}/action",
                                                m_host, m_activeLocation, date.ToString("yyyyMMdd"), taskId));
                var rawResp = await GetAuthenticatedData(uri, "GTLI");
                if ((resp.status = rawResp.status).Success)
                {
                    // A 2xx reply alone is not enough; Success is set again only once an id has
                    // been parsed.
                    resp.status.Success = false;

                    var locHeaderUri = rawResp.headers.Location;
                    if (locHeaderUri != null && locHeaderUri.ToString().Length > 0)
                    {
                        var locHeaderStr = locHeaderUri.ToString();
                        // Everything after the first '=' is taken as the id. A header ending in
                        // ?logId=42 yields 42, and Success is true only for a value above zero.
                        var equalSign = locHeaderStr.IndexOf('=');
                        if (equalSign >= 0)
                        {
                            var idstr = locHeaderStr.Substring(equalSign + 1);
                            resp.data = StrUtils.CvtStrToLong(idstr);
                            resp.status.Success = ((long)resp.data > 0L);

                        }
                        else
                        {
                            resp.status.ErrorMessage = "GTLI: Response does not contain valid 'location' header";
                        }
                    }
                    else
                    {
                        resp.status.ErrorMessage = "GTLI: Response does not contain 'location' header";
                    }
                }
            }
            catch (Exception ex)
            {
                resp.status.Success = false;
                resp.status.ErrorMessage = "GTLI: " + ex.Message;
            }

            return resp;
        }

        /// <summary>
        /// Gets the header record of one temperature log by its id, parsed as
        /// Obnolia2TemperatureLog.
        /// </summary>
        public async Task<Obnolia2EndpointResponse> GetTemperatureLogStatus(long logId)
        {
            var resp = new Obnolia2EndpointResponse();
            
            try
            {
                Uri uri = new Uri(String.Format("{0}/svc/service/temperaturelog/{1}",
                                                m_host, logId));
                var rawResp = await GetAuthenticatedData(uri, "GTLS");
                if ((resp.status = rawResp.status).Success)
                {
                    resp.data = JsonConvert.DeserializeObject<Obnolia2TemperatureLog>(rawResp.content, JsonSettings);
                }
            }
            catch (Exception ex)
            {
                resp.status.Success = false;
                resp.status.ErrorMessage = "GTLS: " + ex.Message;
            }

            return resp;
        }

        /// <summary>
        /// Gets every entry of one log, parsed as Obnolia2TemperatureLogEntry items.
        /// </summary>
        public async Task<Obnolia2EndpointResponse> GetTemperatureLogEntries(long logId)
        {
            var resp = new Obnolia2EndpointResponse();
            
            try
            {
                Uri uri = new Uri(String.Format("{0}/svc/service/temperaturelog/{1}/entry",
                                            m_host, logId));
                var rawResp = await GetAuthenticatedData(uri, "GTLE");
                if ((resp.status = rawResp.status).Success)
                {
                    resp.data = JsonConvert.DeserializeObject<List<Obnolia2TemperatureLogEntry>>(rawResp.content, JsonSettings);
                }
            }
            catch (Exception ex)
            {
                resp.status.Success = false;
                resp.status.ErrorMessage = "GTLE: " + ex.Message;
            }

            return resp;
        }

        public async Task<Obnolia2EndpointResponse> GetTemperatureLogLookMenuItems(long logId)
        {
            var resp = new Obnolia2EndpointResponse();
            
            try
            {
                Uri uri = new Uri(String.Format("{0}/svc/service/temperaturelog/{1}/look/lookmenuitems",
                                                m_host, logId));
                var rawResp = await GetAuthenticatedData(uri, "LMI");
                if ((resp.status = rawResp.status).Success)
                {
                    resp.data = JsonConvert.DeserializeObject<List<Obnolia2LookMenuItem>>(rawResp.content, JsonSettings);
                }
            }
            catch (Exception ex)
            {
                resp.status.Success = false;
                resp.status.ErrorMessage = "LMI: " + ex.Message;
            }
            
            return resp;
        }

        /// <summary>
        /// Uses the same URL as GetTemperatureLogEntries, but reads the body into
        /// Obnolia2EqpTemperatureLogEntry items; its errors carry GEQTLE.
        /// </summary>
        public async Task<Obnolia2EndpointResponse> GetEqpTemperatureLogEntries(long logId)
        {
            var resp = new Obnolia2EndpointResponse();
            
            try
            {
                Uri uri = new Uri(String.Format("{0}/svc/service/temperaturelog/{1}/entry",
                                            m_host, logId));
                var rawResp = await GetAuthenticatedData(uri, "GEQTLE");
                if ((resp.status = rawResp.status).Success)
                {
                    resp.data = JsonConvert.DeserializeObject<List<Obnolia2EqpTemperatureLogEntry>>(rawResp.content, JsonSettings);
                }
            }
            catch (Exception ex)
            {
                resp.status.Success = false;
                resp.status.ErrorMessage = "GEQTLE: " + ex.Message;
            }

            return resp;
        }

        public async Task<Obnolia2EndpointResponse> GetTemperatureLogLookEquipments(long logId)
        {
            var resp = new Obnolia2EndpointResponse();
            
            try
            {
                Uri uri = new Uri(String.Format("{0}/svc/service/temperaturelog/{1}/look/lookequipments",
                                                m_host, logId));
                var rawResp = await GetAuthenticatedData(uri, "LEQP");
                if ((resp.status = rawResp.status).Success)
                {
                    resp.data = JsonConvert.DeserializeObject<List<Obnolia2LookEquipmentListed>>(rawResp.content, JsonSettings);
                }
            }
            catch (Exception ex)
            {
                resp.status.Success = false;
                resp.status.ErrorMessage = "LEQP: " + ex.Message;
            }
            
            return resp;
        }

        /// <summary>
        /// Lists entries of one log category at the active location from the last hours hours, with
        /// the log status fixed to C. thermalState is passed through as given, and its default is
        /// -1.
        /// </summary>
        public async Task<Obnolia2EndpointResponse> GetOffStandardEntries(long logCategory, int hours = 12, int thermalState = -1)
        {
            var resp = new Obnolia2EndpointResponse();
            
            try 
            {
                Uri uri = new Uri(String.Format("{0}/svc/service/temperaturelog/listLogEntriesHistory?" +
                                                "historyInHours={1}&locationId={2}&logCategoryId={3}&" +
                                                "logStatusCd=C&readingThermalState={4}",
                                                m_host, hours, m_activeLocation, logCategory, thermalState));
                var rawResp = await GetAuthenticatedData(uri, "OSE");
                if ((resp.status = rawResp.status).Success)
                {
                    resp.data = JsonConvert.DeserializeObject<List<Obnolia2TemperatureLogEntry>>(rawResp.content, JsonSettings);
                }
            }
            catch (Exception ex)
            {
                resp.status.Success = false;
                resp.status.ErrorMessage = "OSE: " + ex.Message;
            }

            return resp;
        }

        /// <summary>
        /// Takes the location as a parameter instead of using the active one, and returns the body
        /// unparsed, as a string in data.
        /// </summary>
        public async Task<Obnolia2EndpointResponse> GetAllEquipmentAtLocation(long locationId, int maxResults = 9999)
        {
            var resp = new Obnolia2EndpointResponse();

            try
            {
                Uri uri = new Uri(String.Format("{0}/svc/service/equipment/location/{1}/equipment?maxResults={2}", 
                    m_host, locationId, maxResults));
                var rawResp = await GetAuthenticatedData(uri, "LOCEQP");
                if ((resp.status = rawResp.status).Success)
                {
                    resp.data = rawResp.content;
                }
            }
            catch (Exception ex)
            {
                resp.status.Success = false;
                resp.status.ErrorMessage = "LOCEQP: " + ex.Message;
            }

            return resp;
        }      
        
        /// <summary>
        /// Sets a log's status with a PUT. Only the exact, case-sensitive value COMPLETE adds
        /// completedDateTime, which is the timestamp, and completedUserId; any other status is sent
        /// on its own. The same timestamp also goes into the request-time header. A null newStatus
        /// throws at Equals and is reported as CLS.
        /// </summary>
        public async Task<Obnolia2EndpointResponse> ChangeLogStatus(long logId, long timestamp, string newStatus, long userId)
        {
            var resp = new Obnolia2EndpointResponse();

            try 
            { 
                Uri uri = new Uri(String.Format("{0}/svc/service/temperaturelog/{1}", m_host, logId));

                string payload;
                if (newStatus.Equals("COMPLETE"))
                {
                    // Doubled braces are literal braces in String.Format; with COMPLETE, 1700 and
                    // 5 the payload is {"status":"COMPLETE", "completedDateTime":1700,
                    // "completedUserId":5}.
                    payload = String.Format("{{\"status\":\"{0}\", \"completedDateTime\":{1}, \"completedUserId\":{2}}}", 
                        newStatus, timestamp, userId);
                }
                else
                {
                    payload = "{\"status\":\"" + newStatus + "\"}";
                }

                var rawResp = await PutAuthenticatedData(uri, payload, timestamp, "CLS");
                if ((resp.status = rawResp.status).Success)
                {
                    resp.data = JsonConvert.DeserializeObject<Obnolia2TemperatureLog>(rawResp.content, JsonSettings);
                }
            }
            catch (Exception ex)
            {
                resp.status.ErrorMessage = "CLS : " + ex.Message;
            }

            return resp;                    
        }

        /// <summary>
        /// Sends entries the caller has already serialized to JSON to the log's entry URL, then
        /// parses the reply as a list of Obnolia2TemperatureLogEntry.
        /// </summary>
        public async Task<Obnolia2EndpointResponse> SaveTemperatureLogEntries(long logId, long timestamp, string payload)
        {
            var resp = new Obnolia2EndpointResponse();

            try 
            { 
                Uri uri = new Uri(String.Format("{0}/svc/service/temperaturelog/{1}/entry", m_host, logId));

                var rawResp = await PutAuthenticatedData(uri, payload, timestamp, "STLE");
                if ((resp.status = rawResp.status).Success)
                {
                    resp.data = JsonConvert.DeserializeObject<List<Obnolia2TemperatureLogEntry>>(rawResp.content, JsonSettings);
                }
            }
            catch (Exception ex)
            {
                resp.status.ErrorMessage = "STLE : " + ex.Message;
            }

            return resp;
        }

        /// <summary>
        /// Equipment counterpart of SaveTemperatureLogEntries: it uses the same URL and the same
        /// STLE symbol, and parses the reply into Obnolia2EqpTemperatureLogEntry items.
        /// </summary>
        public async Task<Obnolia2EndpointResponse> SaveEqpTemperatureLogEntries(long logId, long timestamp, string payload)
        {
            var resp = new Obnolia2EndpointResponse();

            try 
            { 
                Uri uri = new Uri(String.Format("{0}/svc/service/temperaturelog/{1}/entry", m_host, logId));

                var rawResp = await PutAuthenticatedData(uri, payload, timestamp, "STLE");
                if ((resp.status = rawResp.status).Success)
                {
                    resp.data = JsonConvert.DeserializeObject<List<Obnolia2EqpTemperatureLogEntry>>(rawResp.content, JsonSettings);
                }
            }
            catch (Exception ex)
            {
                resp.status.ErrorMessage = "STLE : " + ex.Message;
            }

            return resp;
        }

    }      
}
