/*
 * Turns the Obnolia2Endpoints request layer into calls the app uses to sign in, pick a location,
 * read a daily routine, and read or save temperature and equipment logs. Most request methods
 * follow the same path: check the token (and usually the location) through Data, raise Feedback,
 * await the endpoint, then test response.status.Success and cast response.data to the expected
 * type, raising Error when any step fails. The result is the cast object, or null or 0 on failure,
 * so callers test the return value instead of catching request errors. Login is the step that
 * fills Data.Login and Data.User, and ChangeLogStatus later reads the user id from Data.User. The
 * host, active location, language and cached location codes are kept on the endpoints object, not
 * in Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EldeLio.Events;
using EldeLio.Utils;
using Newtonsoft.Json;

namespace ZalveRix.Obnolia2
{
    /// <summary>
    /// Wraps Obnolia2Endpoints for the app. Every call reports progress through Feedback and failures
    /// through Error instead of throwing for request errors, and returns null or 0 when it fails.
    /// Data holds the sign-in and profile state.
    /// </summary>
    public class Obnolia2DataAdapter
    {
        /// <summary>
        /// Ready-made values for the AcceptLanguage property below; the adapter never reads them
        /// itself, it only forwards whatever is assigned.
        /// </summary>
        public const string AcceptLanguageEnglish = "en-ca,en";
        public const string AcceptLanguageFrench = "fr-ca,en";

        /// <summary>
        /// Holds the request layer for the adapter's lifetime; the host, active location, language
        /// and LocationCodes are read from here rather than from Data.
        /// </summary>
        private readonly Obnolia2Endpoints m_obnolia2Endpoints;
        /// <summary>
        /// Sign-in and profile state, created once in the constructor and never replaced, so a
        /// caller can keep this reference while Login fills in its Login and User members.
        /// </summary>
        public Obnolia2Data Data { get; }

        /// <summary>
        /// Pass-through with no local copy: reading returns the endpoints' current value, and
        /// assigning sets it on the endpoints object.
        /// </summary>
        public string AcceptLanguage
        {
            get => m_obnolia2Endpoints.AcceptLanguage;
            set => m_obnolia2Endpoints.AcceptLanguage = value;
        }

        /// <summary>
        /// Both events start with an empty handler, so ShowFeedback and ShowError can raise them
        /// without a null check even when nobody has subscribed.
        /// </summary>
        public event EventHandler<FeedbackEventArgs> Feedback = (a, b) => { };
        public event EventHandler<FeedbackEventArgs> Error = (a, b) => { };

        /// <summary>
        /// Each adapter builds its own Data and endpoints object, so two adapters share no sign-in
        /// or location state.
        /// </summary>
        public Obnolia2DataAdapter()
        {
            Data = new Obnolia2Data();
            m_obnolia2Endpoints = new Obnolia2Endpoints();
        }

        /// <summary>
        /// Raises Feedback with the Inf type; every progress and success message in the adapter
        /// goes through here.
        /// </summary>
        private void ShowFeedback(string text)
        {
            Feedback(this, new FeedbackEventArgs(FeedbackEventType.Inf, text));
        }

        /// <summary>
        /// Raises Error with the Err type; failures are reported only this way, and the calling
        /// method then returns null, false or 0 instead of throwing.
        /// </summary>
        private void ShowError(string text)
        {
            Error(this, new FeedbackEventArgs(FeedbackEventType.Err, text));
        }

        /// <summary>
        /// Forwarded unchanged; the adapter keeps no host of its own, so GetHost reads back the
        /// endpoints' value.
        /// </summary>
        public void SetHost(string host)
        {
            m_obnolia2Endpoints.SetHost(host);
        }

        public string GetHost()
        {
            return m_obnolia2Endpoints.GetHost();
        }

        /// <summary>
        /// Signs in with two requests in sequence: the login call, then a profile request sent only
        /// after the login reply has cast to Obnolia2Authenticate. It returns true only when both
        /// succeed and the profile casts to Obnolia2UserProfile; every other path raises Error and
        /// returns false.
        /// </summary>
        public async Task<bool> Login(string userName, string password)
        {
            bool success = false;
            ShowFeedback(string.Format(Xlt.M("LOGIN_USER_IN_PROGRESS", "Login of {0} in progress..."), userName));
            var response = await m_obnolia2Endpoints.Login(userName, password);
            if (response.status.Success)
            {
                // Data.Login is stored before the profile request and is not cleared if that
                // request fails, so a false result can still leave Data.Login set.
                Data.Login = response.data as Obnolia2Authenticate;
                if (Data.Login != null)
                {

                    ShowFeedback(Xlt.M("LOGIN_GET_PROFILE", "Retrieving user profile..."));
                    var profileResponse = await m_obnolia2Endpoints.GetUserProfile();
                    if (profileResponse.status.Success)
                    {
                        // A failed cast leaves Data.User null, and ChangeLogStatus then sends a
                        // user id of 0.
                        Data.User = profileResponse.data as Obnolia2UserProfile;
                        if (Data.User != null)
                        {
                            var user = Data.User;
                            ShowFeedback("User: " + user.username + " (" + user.nameFirst + " " + user.nameLast + ")");
                            ShowFeedback($"Home location: {user.homeLocation}");
                            success = true;
                        }
                        else
                        {
                            ShowError("Data error - no user returned");
                        }
                    }
                    else
                    {
                        ShowError($"Request error. Status: {profileResponse.status.StatusCode}, {profileResponse.status.ErrorMessage}");
                    }
                }
                else
                {
                    ShowError("Data error - no login info returned");
                }

            }
            else
            {
                ShowError($"Request error. Status: {response.status.StatusCode}, {response.status.ErrorMessage}");
            }

            return success;
        }

        /// <summary>
        /// Forwarded to the endpoints object; GetCurrentLocationCode reads the same value back
        /// through GetActiveLocation.
        /// </summary>
        public void SetActiveLocation(long location)
        {
            m_obnolia2Endpoints.SetActiveLocation(location);
        }

        /// <summary>
        /// Requests one page of the user's location codes; only the token is checked here, not the
        /// location. It returns null when not signed in, on a request failure, or when data does
        /// not cast to the list type, while an empty list passes through as a success.
        /// </summary>
        public async Task<List<Obnolia2LocationCode>> GetUserLocationCodes(int page, int maxResults)
        {
            if (!Data.HasAccessToken())
            {
                ShowError(Xlt.M("LOGIN_ERR_NOT_LOGGEDIN", "No user logged in"));
                return null;
            }
            ShowFeedback(Xlt.M("LOGIN_GET_LOC_CODES", "Requesting location codes..."));
            List<Obnolia2LocationCode> ret = null;
            var response = await m_obnolia2Endpoints.GetUserLocationCodes(page, maxResults);

            if (response.status.Success)
            {
                ret = response.data as List<Obnolia2LocationCode>;
                if (ret != null)
                {
                    ShowFeedback(Xlt.M("LOGIN_GOT_LOC_CODES", "Location codes received"));
                }
                else
                {
                    ShowError(Xlt.M("LOGIN_ERR_NO_LOCS", "No locations found"));
                }

            }
            else
            {
                ShowError(string.Format(Xlt.M("LOGIN_ERR_STATUS", "Request error. Status: {0}, {1}"), response.status.StatusCode, response.status.ErrorMessage));
            }

            return ret;
        }

        /// <summary>
        /// Resolves an id to its code from the endpoints' LocationCodes without any request. If
        /// that list is null, has no entry with the id, or the entry's locationCd is null or
        /// whitespace, the id itself is returned as text, so id 42 with no match gives "42"; the
        /// result is therefore never null.
        /// </summary>
        public string FindLocationCodeForId(long locationId)
        {
            //Use local data
            string ret = null;
            if (m_obnolia2Endpoints.LocationCodes != null)
            {
                var locationCode =
                    m_obnolia2Endpoints.LocationCodes.FirstOrDefault(l => l.id == locationId);
                if (locationCode != null)
                {
                    ret = locationCode.locationCd;
                }
            }

            if (string.IsNullOrWhiteSpace(ret))
            {
                ret = $"{locationId}"; //Just return the ID if nothing else is available
            }

            return ret;
        }

        /// <summary>
        /// Uses the endpoints' active location, so it yields the numeric id as text until
        /// LocationCodes holds an entry for that id.
        /// </summary>
        public string GetCurrentLocationCode()
        {
            return FindLocationCodeForId(m_obnolia2Endpoints.GetActiveLocation());
        }

        /// <summary>
        /// Requests the routine for the given date and needs both a token and a location. The
        /// returned value is response.data cast to Obnolia2DailyRoutine whatever the status, so it
        /// is null when no data came back or the data is another type. The result is not stored in
        /// Data.Routine here.
        /// </summary>
        public async Task<Obnolia2DailyRoutine> GetDailyRoutine(DateTime dt)
        {
            if (!Data.HasAccessToken() || !Data.HasLocation())
            {
                ShowError(Xlt.M("LOGIN_ERR_NOT_LOGGEDIN", "No user logged in"));
                return null;
            }
            ShowFeedback(Xlt.M("LOGIN_GET_ROUTINE", "Requesting daily routine..."));
            var response = await m_obnolia2Endpoints.GetDailyRoutine(dt);

            if (response.status.Success)
            {
                if (response.data != null)
                {
                    ShowFeedback("Routine status: " + (response.data as Obnolia2DailyRoutine).status);
                    // The task count falls back to 0 when tasks is null.
                    ShowFeedback($"Number of tasks: {(response.data as Obnolia2DailyRoutine).tasks?.Count ?? 0}");
                }
                else
                {
                    ShowError("Data error - no routine info returned");
                }

            }
            else
            {
                ShowError($"Request error. Status: {response.status.StatusCode}, {response.status.ErrorMessage}");
            }

            return (response.data as Obnolia2DailyRoutine);
        }

        /// <summary>
        /// Asks for the log id of one task, always passing DateTime.Now as the date rather than a
        /// caller-supplied one. It returns 0 when not signed in, without a location, or on a
        /// request failure; a successful reply of 0 or less raises Error and is returned as is.
        /// </summary>
        public async Task<long> GetTaskLogId(long taskId)
        {
            if (!Data.HasAccessToken() || !Data.HasLocation())
            {
                ShowError(Xlt.M("LOGIN_ERR_NOT_LOGGEDIN", "No user logged in"));
                return 0;
            }
            ShowFeedback($"Requesting log ID for task {taskId}");
            long logId = 0;
            var response = await m_obnolia2Endpoints.GetTaskLogId(DateTime.Now, taskId);

            if (response.status.Success)
            {
                //Get log ID
                logId = (long)response.data;
                if (logId > 0)
                {
                    ShowFeedback($"Temperature log ID: {logId}");
                }
                else
                {
                    ShowError("Data error - no log ID returned");
                }

            }
            else
            {
                ShowError($"Request error. Status: {response.status.StatusCode}, {response.status.ErrorMessage}");
            }

            return logId;
        }

        /// <summary>
        /// Reads one temperature log; logId must be positive, which a successful GetTaskLogId
        /// gives. Any failed check, request or cast returns null.
        /// </summary>
        public async Task<Obnolia2TemperatureLog> GetTemperatureLog(long logId)
        {
            if (!Data.HasAccessToken() || !Data.HasLocation())
            {
                ShowError(Xlt.M("LOGIN_ERR_NOT_LOGGEDIN", "No user logged in"));
                return null;
            }
            if (logId <= 0)
            {
                ShowError("Please choose a log first");
                return null;
            }
            ShowFeedback($"Requesting status of temperature log {logId}");
            Obnolia2TemperatureLog log = null;
            var response = await m_obnolia2Endpoints.GetTemperatureLogStatus(logId);

            if (response.status.Success)
            {
                log = response.data as Obnolia2TemperatureLog;
                if (log != null)
                {
                    ShowFeedback($"Log id: {log.id}");
                    ShowFeedback("Log status: " + log.status);
                    ShowFeedback($"Routine task: {log.routineTask}");
                    // completeBy is printed both as the raw number and after conversion through
                    // Obnolia2Common.Obnolia2MillisToLocalTime.
                    ShowFeedback($"Complete by: {log.completeBy} ({Obnolia2Common.Obnolia2MillisToLocalTime(log.completeBy)})");
                }
                else
                {
                    ShowError("Data error - no log data returned");
                }
            }
            else
            {
                ShowError($"Request error. Status: {response.status.StatusCode}, {response.status.ErrorMessage}");
            }

            return log;
        }

        /// <summary>
        /// Same guards and flow as GetTemperatureLog, returning the entry list or null; an empty
        /// list counts as success and reports 0 entries.
        /// </summary>
        public async Task<List<Obnolia2TemperatureLogEntry>> GetTemperatureLogEntries(long logId)
        {
            if (!Data.HasAccessToken() || !Data.HasLocation())
            {
                ShowError(Xlt.M("LOGIN_ERR_NOT_LOGGEDIN", "No user logged in"));
                return null;
            }
            if (logId <= 0)
            {
                ShowError("Please choose a log first");
                return null;
            }
            ShowFeedback($"Requesting temperature log entries for {logId}");
            List<Obnolia2TemperatureLogEntry> entries = null;
            var response = await m_obnolia2Endpoints.GetTemperatureLogEntries(logId);

            if (response.status.Success)
            {
                entries = response.data as List<Obnolia2TemperatureLogEntry>;
                if (entries != null)
                {
                    ShowFeedback($"Entries received: {entries.Count}");
                }
                else
                {
                    ShowError("No log data entries found");
                }
            }
            else
            {
                ShowError($"Request error. Status: {response.status.StatusCode}, {response.status.ErrorMessage}");
            }

            return entries;
        }

        /// <summary>
        /// Fetches the look menu items for a log through GetTemperatureLogLookMenuItems; null means
        /// a failed check, request or cast, while an empty list is a valid reply.
        /// </summary>
        public async Task<List<Obnolia2LookMenuItem>> GetLookMenuItems(long logId)
        {
            if (!Data.HasAccessToken() || !Data.HasLocation())
            {
                ShowError(Xlt.M("LOGIN_ERR_NOT_LOGGEDIN", "No user logged in"));
                return null;
            }
            if (logId <= 0)
            {
                ShowError("Please choose a log first");
                return null;
            }
            ShowFeedback($"Requesting look menu items for {logId}");
            List<Obnolia2LookMenuItem> lookMenuItems = null;
            var response = await m_obnolia2Endpoints.GetTemperatureLogLookMenuItems(logId);

            if (response.status.Success)
            {
                lookMenuItems = response.data as List<Obnolia2LookMenuItem>;
                if (lookMenuItems != null)
                {
                    ShowFeedback($"Look menu items received: {lookMenuItems.Count}");
                }
                else
                {
                    ShowError("No look menu items found");
                }
            }
            else
            {
                ShowError($"Request error. Status: {response.status.StatusCode}, {response.status.ErrorMessage}");
            }

            return lookMenuItems;
        }

        /// <summary>
        /// Equipment counterpart of GetTemperatureLogEntries; the reply is cast to the same
        /// Obnolia2EqpTemperatureLogEntry list that SaveEqpTemperatureLogEntries reads back.
        /// </summary>
        public async Task<List<Obnolia2EqpTemperatureLogEntry>> GetEqpTemperatureLogEntries(long logId)
        {
            if (!Data.HasAccessToken() || !Data.HasLocation())
            {
                ShowError(Xlt.M("LOGIN_ERR_NOT_LOGGEDIN", "No user logged in"));
                return null;
            }
            if (logId <= 0)
            {
                ShowError("Please choose a log first");
                return null;
            }
            ShowFeedback($"Requesting equipment temperature log entries for {logId}");
            List<Obnolia2EqpTemperatureLogEntry> entries = null;
            var response = await m_obnolia2Endpoints.GetEqpTemperatureLogEntries(logId);

            if (response.status.Success)
            {
                entries = response.data as List<Obnolia2EqpTemperatureLogEntry>;
                if (entries != null)
                {
                    ShowFeedback($"Equipment entries received: {entries.Count}");
                }
                else
                {
                    ShowError("No equipment log data entries found");
                }
            }
            else
            {
                ShowError($"Request error. Status: {response.status.StatusCode}, {response.status.ErrorMessage}");
            }

            return entries;
        }

        /// <summary>
        /// Lists equipment for a log; a reply of any shape other than a list of
        /// Obnolia2LookEquipmentListed gives null and raises Error.
        /// </summary>
        public async Task<List<Obnolia2LookEquipmentListed>> GetLookEquipments(long logId)
        {
            if (!Data.HasAccessToken() || !Data.HasLocation())
            {
                ShowError(Xlt.M("LOGIN_ERR_NOT_LOGGEDIN", "No user logged in"));
                return null;
            }
            if (logId <= 0)
            {
                ShowError("Please choose a log first");
                return null;
            }
            ShowFeedback($"Requesting look equipments for {logId}");
            List<Obnolia2LookEquipmentListed> lookEquipmentsItems = null;
            var response = await m_obnolia2Endpoints.GetTemperatureLogLookEquipments(logId);

            if (response.status.Success)
            {
                lookEquipmentsItems = response.data as List<Obnolia2LookEquipmentListed>;
                if (lookEquipmentsItems != null)
                {
                    ShowFeedback($"Look equipments items received: {lookEquipmentsItems.Count}");
                }
                else
                {
                    ShowError("No look equipments items found");
                }
            }
            else
            {
                ShowError($"Request error. Status: {response.status.StatusCode}, {response.status.ErrorMessage}");
            }

            return lookEquipmentsItems;
        }

        /// <summary>
        /// Makes no token or location check, so the request is sent even before Login. hours
        /// defaults to 12 and thermalState to -1, and both go to the endpoints call unchanged along
        /// with logCategory.
        /// </summary>
        public async Task<List<Obnolia2TemperatureLogEntry>> GetOffStandardEntries(long logCategory, int hours = 12, int thermalState = -1)
        {
            ShowFeedback($"Requesting off standard entries for {logCategory}");
            List<Obnolia2TemperatureLogEntry> lookMenuItems = null;
            var response = await m_obnolia2Endpoints.GetOffStandardEntries(logCategory, hours, thermalState);

            if (response.status.Success)
            {
                lookMenuItems = response.data as List<Obnolia2TemperatureLogEntry>;
                if (lookMenuItems != null)
                {
                    ShowFeedback($"Off standard entries received: {lookMenuItems.Count}");
                }
                else
                {
                    ShowError("No off standard entries found");
                }
            }
            else
            {
                ShowError($"Request error. Status: {response.status.StatusCode}, {response.status.ErrorMessage}");
            }

            return lookMenuItems;
        }

        /// <summary>
        /// Needs only a token, not a location. The reply is kept as a string and not parsed here,
        /// and maxResults defaults to 9999.
        /// </summary>
        public async Task<string> GetAllEquipmentAtLocation(long locationId, int maxResults = 9999)
        {
            if (!Data.HasAccessToken())
            {
                ShowError(Xlt.M("LOGIN_ERR_NOT_LOGGEDIN", "No user logged in"));
                return null;
            }
            ShowFeedback($"Requesting all equipment of {locationId}");
            string ret = null;
            var response = await m_obnolia2Endpoints.GetAllEquipmentAtLocation(locationId, maxResults);

            if (response.status.Success)
            {
                ret = response.data as string;
                if (ret != null)
                {
                    ShowFeedback("Equipment data received");
                }
                else
                {
                    ShowError("No equipment found");
                }
            }
            else
            {
                ShowError($"Request error. Status: {response.status.StatusCode}, {response.status.ErrorMessage}");
            }

            return ret;
        }


        /// <summary>
        /// Changes a log's status and returns the log as given in the reply. The user id sent comes
        /// from Data.User and is 0 when no profile was loaded; timestamp and newStatus are passed
        /// on unchanged.
        /// </summary>
        public async Task<Obnolia2TemperatureLog> ChangeLogStatus(long logId, long timestamp, string newStatus)
        {
            if (!Data.HasAccessToken() || !Data.HasLocation())
            {
                ShowError(Xlt.M("LOGIN_ERR_NOT_LOGGEDIN", "No user logged in"));
                return null;
            }
            if (logId <= 0)
            {
                ShowError("Please choose a log first");
                return null;
            }
            ShowFeedback($"marking temperature log {logId} {newStatus}");
            Obnolia2TemperatureLog log = null;
            var response = await m_obnolia2Endpoints.ChangeLogStatus(logId, timestamp, newStatus, Data.User?.id ?? 0);

            if (response.status.Success)
            {
                log = response.data as Obnolia2TemperatureLog;
                if (log != null)
                {
                    ShowFeedback("SUCCESS");
                    ShowFeedback($"Log id: {log.id}");
                    ShowFeedback("Log status: " + log.status);
                    ShowFeedback($"Routine task: {log.routineTask}");
                    ShowFeedback($"Complete by: {log.completeBy} ({Obnolia2Common.Obnolia2MillisToLocalTime(log.completeBy)})");
                }
                else
                {
                    ShowError("Data error - no log data returned");
                }
            }
            else
            {
                ShowError($"Request error. Status: {response.status.StatusCode}, {response.status.ErrorMessage}");
            }

            return log;
        }

        public async Task<List<Obnolia2TemperatureLogEntry>> SaveTemperatureLogEntries(long logId, long timestamp, List<Obnolia2TemperatureLogEntry> logToSave)
        {
            if (!Data.HasAccessToken() || !Data.HasLocation())
            {
                ShowError(Xlt.M("LOGIN_ERR_NOT_LOGGEDIN", "No user logged in"));
                return null;
            }
            if (logId <= 0)
            {
                ShowError("Please choose a log first");
                return null;
            }

            // The whole list is serialized to one JSON string with Json.NET and only that string
            // is passed on; an empty list becomes an empty JSON array and a null list the text
            // null.
            var json = JsonConvert.SerializeObject(logToSave);
            ShowFeedback($"Saving temperature log {logId}");
            List<Obnolia2TemperatureLogEntry> returnedLogEntries = null;
            var response = await m_obnolia2Endpoints.SaveTemperatureLogEntries(logId, timestamp, json);

            if (response.status.Success)
            {
                // The reply is returned as is and is not merged back into logToSave.
                returnedLogEntries = response.data as List<Obnolia2TemperatureLogEntry>;
                if (returnedLogEntries != null)
                {
                    ShowFeedback("SUCCESS");
                    ShowFeedback($"Num of returned entries: {returnedLogEntries.Count}");
                }
                else
                {
                    ShowError("Data error - no entries returned");
                }
            }
            else
            {
                ShowError($"Request error. Status: {response.status.StatusCode}, {response.status.ErrorMessage}");
            }

            return returnedLogEntries;
        }

        /// <summary>
        /// Same guards and flow as SaveTemperatureLogEntries, for equipment logs.
        /// </summary>
        public async Task<List<Obnolia2EqpTemperatureLogEntry>> SaveEqpTemperatureLogEntries(long logId, long timestamp, List<Obnolia2EqpTemperatureLogEntryForSending> logToSave)
        {
            if (!Data.HasAccessToken() || !Data.HasLocation())
            {
                ShowError(Xlt.M("LOGIN_ERR_NOT_LOGGEDIN", "No user logged in"));
                return null;
            }
            if (logId <= 0)
            {
                ShowError("Please choose a log first");
                return null;
            }

            // This sends the separate "ForSending" entry type but reads the reply as the full
            // Obnolia2EqpTemperatureLogEntry list, so the two shapes can differ.
            var json = JsonConvert.SerializeObject(logToSave);
            ShowFeedback($"Saving eqp temperature log {logId}");
            List<Obnolia2EqpTemperatureLogEntry> returnedLogEntries = null;
            var response = await m_obnolia2Endpoints.SaveEqpTemperatureLogEntries(logId, timestamp, json);

            if (response.status.Success)
            {
                returnedLogEntries = response.data as List<Obnolia2EqpTemperatureLogEntry>;
                if (returnedLogEntries != null)
                {
                    ShowFeedback("SUCCESS");
                    ShowFeedback($"Num of returned entries: {returnedLogEntries.Count}");
                }
                else
                {
                    ShowError("Data error - no entries returned");
                }
            }
            else
            {
                ShowError($"Request error. Status: {response.status.StatusCode}, {response.status.ErrorMessage}");
            }

            return returnedLogEntries;
        }

        /// <summary>
        /// Finds the log id of the run of the same task scheduled just before the given routine
        /// task, using Data.Routine only, with no routine request. It returns 0 when Data.Routine
        /// is null, the id is not in it, its task number is not positive, no earlier run exists, or
        /// GetTaskLogId fails.
        /// </summary>
        public async Task<long> GetPreviousLogIdForRoutineTask(long currentRoutineTaskId)
        {
            long previousLogId = 0;
            ShowFeedback($"Will look for previous log id for routine task {currentRoutineTaskId}");
            var routine = Data.Routine;
            if (routine != null)
            {
                int currentTask = -1;
                long currentDt = 0;
                // First pass: take the task number and scheduled time of the entry whose id
                // matches; currentTask stays -1 if none does, which the > 0 test below rejects.
                foreach (var t in routine.tasks)
                {
                    if (t.id == currentRoutineTaskId)
                    {
                        currentTask = t.task;
                        currentDt = t.scheduledDateTime;
                        break;
                    }
                }

                if (currentTask > 0)
                {
                    long foundTaskId = -1;
                    long foundScheduledDt = -1;
                    foreach (var t in routine.tasks)
                    {
                        // Second pass keeps the latest earlier run: for runs of task 5 at 100, 200
                        // and 300 with the current one at 300, 100 is taken, then replaced by 200
                        // since 200 > 100, and 300 fails the < test. The strict > keeps the first
                        // of any runs with equal times.
                        if (t.task == currentTask && t.scheduledDateTime < currentDt && t.scheduledDateTime > foundScheduledDt)
                        {
                            foundTaskId = t.id;
                            foundScheduledDt = t.scheduledDateTime;
                        }
                    }

                    if (foundTaskId > 0)
                    {
                        ShowFeedback($"Found previous routine task is {foundTaskId}. Looking for its log id.");
                        // GetTaskLogId repeats the token and location checks and sends
                        // DateTime.Now, not the earlier run's scheduled time.
                        var logId = await GetTaskLogId(foundTaskId);
                        if (logId > 0)
                        {
                            previousLogId = logId;
                        }
                    }
                }
            }
            
            ShowFeedback($"Returning log id {previousLogId}");
            return previousLogId;
        }
        
        /// <summary>
        /// Pages through GetUserLocationCodes 1000 at a time until a page comes back null or empty,
        /// adding every code to one list. For 2300 codes, pages 1 and 2 give 1000 each, page 3
        /// gives 300 and page 4 none, so four requests return 2300 codes. If not signed in, page 1
        /// returns null and the result is an empty list, not null.
        /// </summary>
        public async Task<List<Obnolia2LocationCode>> GetAllLocationCodes()
        {
            var allLocationCodes = new List<Obnolia2LocationCode>();
            var page = 1;
            var canContinue = true;
            do
            {
                ShowFeedback($"Page {page}");
                var locationCodePage = await GetUserLocationCodes(page, 1000);
                ShowFeedback($"Found {locationCodePage?.Count}");
                // ?.Count > 0 is false for a null page as well as for an empty one, so this single
                // test ends the loop on both a failed and an exhausted page.
                if (locationCodePage?.Count > 0)
                {
                    allLocationCodes.AddRange(locationCodePage);
                }
                else
                {
                    canContinue = false;
                }

                page++;
            } while (canContinue);

            return allLocationCodes;
        }
    }
}
