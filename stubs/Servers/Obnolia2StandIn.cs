// Stand-in for the Obnolia2 web API that ZalveRix's Obnolia2Endpoints calls. It signs in the
// users of its data section with the OAuth password grant and issues bearer tokens that every
// other route requires; it answers the user's profile, the location codes (paged), the routine
// of a location for a date (task times made from the data's times of day on that date), the task
// action (the log id in a Location header), the temperature logs with their entries, look menu
// items and look equipments, the off-standard history and the equipment at a location. What the
// client puts (entries, status changes) is stored and read back.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class Obnolia2StandIn : IStandInPart
    {
        private readonly JObject m_data;
        private readonly ConcurrentDictionary<string, JObject> m_tokens = new ConcurrentDictionary<string, JObject>();
        private readonly object m_lock = new object();

        public Obnolia2StandIn(JObject data)
        {
            m_data = data ?? new JObject();
        }

        public bool TryHandle(HttpListenerContext ctx, string path, byte[] body)
        {
            if (path == "/auth/oauth/token" && ctx.Request.HttpMethod == "POST")
            {
                SignIn(ctx, Encoding.UTF8.GetString(body));
                return true;
            }
            if (!path.StartsWith("/svc/service/", StringComparison.Ordinal))
                return false;
            string auth = ctx.Request.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ", StringComparison.Ordinal) || !m_tokens.TryGetValue(auth.Substring(7), out JObject user))
            {
                StandInServer.Reply(ctx, 401, "");
                return true;
            }
            string route = path.Substring("/svc/service/".Length);
            string method = ctx.Request.HttpMethod;
            lock (m_lock)
            {
                JToken reply = Answer(ctx, route, method, user, body);
                if (reply == null)
                    StandInServer.Reply(ctx, 404, "");
                else if (reply.Type != JTokenType.Boolean)
                    StandInServer.Reply(ctx, 200, reply.ToString());
            }
            return true;
        }

        private void SignIn(HttpListenerContext ctx, string form)
        {
            var fields = form.Split('&').Select(f => f.Split('=')).Where(f => f.Length == 2)
                .ToDictionary(f => f[0], f => Uri.UnescapeDataString(f[1].Replace('+', ' ')));
            var user = ((JArray)m_data["users"] ?? new JArray()).OfType<JObject>().FirstOrDefault(u =>
                (string)u["username"] == fields.GetValueOrDefault("username") && (string)u["password"] == fields.GetValueOrDefault("password"));
            if (user == null || fields.GetValueOrDefault("grant_type") != "password")
            {
                StandInServer.Reply(ctx, 400, "{\"error\":\"invalid_grant\"}");
                return;
            }
            string token = Guid.NewGuid().ToString("N");
            m_tokens[token] = user;
            StandInServer.Reply(ctx, 200, new JObject { ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = 3600, ["scope"] = "read" }.ToString());
        }

        private JToken Answer(HttpListenerContext ctx, string route, string method, JObject user, byte[] body)
        {
            Match m;
            var query = ctx.Request.QueryString;
            if (route == "user/me")
                return user["profile"];
            if (route == "location")
            {
                int results = int.Parse(query["results"] ?? "100"), page = int.Parse(query["page"] ?? "1");
                return new JArray(((JArray)m_data["locations"] ?? new JArray()).Skip((page - 1) * results).Take(results));
            }
            if ((m = Regex.Match(route, @"^routine/(\d+)/(\d{8})$")).Success)
                return Routine(m.Groups[1].Value, m.Groups[2].Value);
            if ((m = Regex.Match(route, @"^routine/(\d+)/\d{8}/task/(\d+)/action$")).Success)
            {
                var task = RoutineTasks(m.Groups[1].Value).FirstOrDefault(t => (string)t["id"] == m.Groups[2].Value);
                if (task == null)
                    return null;
                ctx.Response.AddHeader("Location", "/svc/service/temperaturelog?id=" + task["logId"]);
                StandInServer.Reply(ctx, 201, "");
                return true;
            }
            if (route == "temperaturelog/listLogEntriesHistory")
                return m_data["offStandardHistory"]?[query["logCategoryId"] ?? ""] ?? new JArray();
            if ((m = Regex.Match(route, @"^equipment/location/(\d+)/equipment$")).Success)
                return m_data["equipmentAtLocation"]?[m.Groups[1].Value] ?? new JArray();
            if ((m = Regex.Match(route, @"^temperaturelog/(\d+)(/.*)?$")).Success)
            {
                var log = (JObject)m_data["logs"]?[m.Groups[1].Value];
                if (log == null)
                    return null;
                string part = m.Groups[2].Value;
                if (part == "" && method == "PUT")
                {
                    foreach (var p in JObject.Parse(Encoding.UTF8.GetString(body)).Properties())
                        log["log"][p.Name] = p.Value;
                    return log["log"];
                }
                if (part == "/entry" && method == "PUT")
                    return PutEntries((JArray)log["entries"], JArray.Parse(Encoding.UTF8.GetString(body)));
                if (part == "")
                    return log["log"];
                if (part == "/entry")
                    return log["entries"];
                if (part == "/look/lookmenuitems")
                    return log["lookmenuitems"] ?? new JArray();
                if (part == "/look/lookequipments")
                    return log["lookequipments"] ?? new JArray();
            }
            return null;
        }

        private JArray RoutineTasks(string location)
        {
            return (JArray)m_data["routines"]?[location]?["tasks"] ?? new JArray();
        }

        /// <summary>
        /// The routine of the data file on the requested date: each task's times of day become
        /// epoch milliseconds of that local date, and a task whose log has been started or
        /// completed shows the log's status.
        /// </summary>
        private JToken Routine(string location, string yyyyMMdd)
        {
            var routine = (JObject)m_data["routines"]?[location]?.DeepClone();
            if (routine == null)
                return null;
            DateTime date = DateTime.ParseExact(yyyyMMdd, "yyyyMMdd", CultureInfo.InvariantCulture);
            routine["location"] = long.Parse(location);
            routine["dateInt"] = long.Parse(yyyyMMdd);
            foreach (JObject task in routine["tasks"] ?? new JArray())
            {
                task["scheduledDateTime"] = Millis(date, (string)task["scheduled"]);
                task["dueDateTime"] = Millis(date, (string)task["due"]);
                string logStatus = (string)m_data["logs"]?[(string)task["logId"] ?? ""]?["log"]?["status"];
                if (logStatus == "INPROGRESS" || logStatus == "COMPLETE")
                    task["actionStatus"] = logStatus;
            }
            return routine;
        }

        private static long Millis(DateTime date, string timeOfDay)
        {
            var local = DateTime.SpecifyKind(date.Add(TimeSpan.Parse(timeOfDay ?? "00:00", CultureInfo.InvariantCulture)), DateTimeKind.Local);
            return new DateTimeOffset(local).ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Each posted entry replaces the readings and action count of the stored entry with its id.
        /// </summary>
        private static JArray PutEntries(JArray stored, JArray posted)
        {
            foreach (JObject entry in posted)
            {
                var target = stored.OfType<JObject>().FirstOrDefault(e => (long)e["id"] == (long)entry["id"]);
                if (target == null)
                    continue;
                target["readings"] = entry["readings"];
                target["actionItemCount"] = entry["actionItemCount"];
            }
            return stored;
        }
    }
}
