// Stand-in for the portal server that EldeLio's providers post to. It signs in the users of its
// data section, keeps their session tokens, answers each read route with the data section's
// records (picked by the id at the end of the URL where there is one) and stores what the write
// routes post, so that the read route the data section pairs with it returns it.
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
                if (records == null)
                    StandInServer.Reply(ctx, 404, "");
                else
                    StandInServer.Reply(ctx, 200, records.ToString());
            }
            return true;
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
