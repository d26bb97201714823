// Stand-in for the servers the app and its libraries talk to (the portal, the Obnolia2 API and
// the gateway upload server): one loopback HTTP process, each server's routes in its own part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Servers
{
    /// <summary>
    /// One part of the stand-in: answers the requests for its own server.
    /// </summary>
    public interface IStandInPart
    {
        bool TryHandle(HttpListenerContext ctx, string path, byte[] body);
    }

    public class StandInServer : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly List<IStandInPart> m_parts = new List<IStandInPart>();

        public string BaseUrl { get; private set; }
        public GatewayUploadStandIn GatewayUpload { get; } = new GatewayUploadStandIn();

        /// <summary>
        /// Starts on 127.0.0.1:port (a free port when port is 0) with the data file's sections.
        /// </summary>
        public StandInServer(int port, string dataFile)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            JObject data = JObject.Parse(File.ReadAllText(dataFile));
            m_parts.Add(new PortalStandIn((JObject)data["portal"]));
            m_parts.Add(new Obnolia2StandIn((JObject)data["obnolia2"]));
            m_parts.Add(GatewayUpload);
            BaseUrl = "http://127.0.0.1:" + port + "/";
            m_listener.Prefixes.Add(BaseUrl);
            m_listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = m_listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            try
            {
                var ms = new MemoryStream();
                ctx.Request.InputStream.CopyTo(ms);
                string path = ctx.Request.Url.AbsolutePath;
                bool handled = false;
                foreach (var part in m_parts)
                {
                    if (part.TryHandle(ctx, path, ms.ToArray()))
                    {
                        handled = true;
                        break;
                    }
                }
                if (!handled)
                    Reply(ctx, 404, "");
            }
            catch (Exception ex)
            {
                try { Reply(ctx, 500, ex.Message); } catch (Exception) { }
            }
        }

        public static void Reply(HttpListenerContext ctx, int status, string text, string contentType = "application/json")
        {
            Reply(ctx, status, Encoding.UTF8.GetBytes(text ?? ""), contentType);
        }

        public static void Reply(HttpListenerContext ctx, int status, byte[] bytes, string contentType)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        public void Dispose()
        {
            m_listener.Close();
        }

        public static void Main(string[] args)
        {
            int port = 8080;
            string dataFile = Path.Combine(AppContext.BaseDirectory, "standin-data.json");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--data")
                    dataFile = args[i + 1];
            }
            using (var server = new StandInServer(port, dataFile))
            {
                Console.WriteLine(server.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
