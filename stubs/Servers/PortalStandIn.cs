// Stand-in for the portal server that EldeLio's providers post to. It signs in the users of its
// data section, keeps their session tokens, answers each read route with the data section's
// records (picked by the id at the end of the URL where there is one, then by what the request
// asks) and stores what the write routes post, so that the read route the data section pairs with
// it returns it; an updated set point replaces that point wherever the reads hold it.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class PortalStandIn : IStandInPart
    {
        private const string Prefix = "/api/";
        private readonly JObject m_data;
        private readonly ConcurrentDictionary<string, string> m_sessions = new ConcurrentDictionary<string, string>();
        private readonly object m_lock = new object();

        public PortalStandIn(JObject data)
        {
            m_data = data ?? new JObject();
        }

        public bool TryHandle(HttpListenerContext ctx, string path, byte[] body)
        {
            if (!path.StartsWith(Prefix, StringComparison.Ordinal) || ctx.Request.HttpMethod != "POST")
                return false;
            string[] parts = path.Substring(Prefix.Length).Split('/');
            string route = parts[0];
            string id = parts.Length > 1 ? parts[1] : "";
            string text = Encoding.UTF8.GetString(body);

            if (route == "LoginUser")
            {
                StandInServer.Reply(ctx, 200, Login(JObject.Parse(text)).ToString());
                return true;
            }
            string token = ctx.Request.Headers["Authorization"] ?? "";
            if (!m_sessions.ContainsKey(token))
            {
                StandInServer.Reply(ctx, 401, "");
                return true;
            }
            if (route == "Logout")
            {
                m_sessions.TryRemove(token, out _);
                StandInServer.Reply(ctx, 200, "");
                return true;
            }

            lock (m_lock)
            {
                if (route == "SPointUpdate")
                {
                    var posted = JObject.Parse(text);
                    foreach (JObject sp in m_data["reads"].SelectTokens("$..SP").OfType<JObject>().Where(point => (long?)point["Pkey"] == (long?)posted["Pkey"]).ToList())
                        sp.Replace(posted.DeepClone());
                    StandInServer.Reply(ctx, 200, "{}");
                    return true;
                }
                string readRoute = (string)m_data["writes"]?[route];
                if (readRoute != null)
                {
                    Store(readRoute, text.Length > 0 ? JToken.Parse(text) : new JObject());
                    StandInServer.Reply(ctx, 200, (m_data["replies"]?[route] ?? new JObject()).ToString());
                    return true;
                }
                JToken records = m_data["reads"]?[route];
                if (records != null && id.Length > 0)
                    records = records[id];
                if (records != null)
                    records = Select(route, records, text);
                if (records == null)
                    StandInServer.Reply(ctx, 404, "");
                else
                    StandInServer.Reply(ctx, 200, records.ToString());
            }
            return true;
        }

        /// <summary>
        /// The records that the request asks for: the containers of the posted ids, the audits of
        /// the posted set points, the history between the posted start and end. Other reads answer
        /// all their records.
        /// </summary>
        private static JToken Select(string route, JToken records, string body)
        {
            switch (route)
            {
            case "ContainerRead":
                return new JArray(JArray.Parse(body).Select(id => records[(string)id]).Where(c => c != null));
            case "TempAuditBySPoint":
                return new JArray(JObject.Parse(body)["SPPkeyList"].SelectMany(point => records[(string)point] ?? new JArray()));
            case "TempHistBySPoint":
                var request = JObject.Parse(body);
                DateTime start = ((DateTime)request["StartDate"]).ToUniversalTime(), end = ((DateTime)request["EndDate"]).ToUniversalTime();
                return new JArray(records.Where(r => (DateTime)r["TempDate"] >= start && (DateTime)r["TempDate"] <= end));
            default:
                return records;
            }
        }

        /// <summary>
        /// A list read gets the posted record appended; any other read is replaced by it.
        /// </summary>
        private void Store(string readRoute, JToken posted)
        {
            var reads = (JObject)(m_data["reads"] ?? (m_data["reads"] = new JObject()));
            if (reads[readRoute] is JArray list)
                list.Add(posted);
            else
                reads[readRoute] = posted;
        }

        private JObject Login(JObject req)
        {
            var user = ((JArray)m_data["users"] ?? new JArray())
                .FirstOrDefault(u => (string)u["UserName"] == (string)req["UserName"]);
            int code = user == null ? 2 : (string)user["Password"] != (string)req["Password"] ? 3 : 1;
            var resp = new JObject { ["ResponseCode"] = code };
            if (code == 1)
            {
                string token = Guid.NewGuid().ToString();
                m_sessions[token] = (string)user["UserName"];
                resp["SessionToken"] = token;
                resp["UserAccountName"] = user["UserAccountName"];
                resp["HBUser"] = user["HBUser"];
            }
            return resp;
        }
    }
}
