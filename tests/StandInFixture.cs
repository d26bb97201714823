using System;
using System.IO;
using System.Threading.Tasks;
using EldeLio.Events;
using EldeLio.Providers;
using Servers;

namespace Tests
{
    /// <summary>
    /// The loopback stand-in server, started once on a free port for the tests that share it.
    /// The gateway uploads go first to a port where nothing listens, then to the stand-in.
    /// </summary>
    public class StandInFixture : IDisposable
    {
        public StandInServer Server { get; } = new StandInServer(0, Path.Combine(AppContext.BaseDirectory, "standin-data.json"));

        public StandInFixture()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            string deadServer = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            global::EldeLio.Http.LibSettings.GatewayUploadServers = new[] { deadServer, Server.BaseUrl.TrimEnd('/') };
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    [Xunit.CollectionDefinition("StandIn")]
    public class StandInCollection : Xunit.ICollectionFixture<StandInFixture>
    {
    }

    public class ProviderResult<T>
    {
        public int StatusCode;
        public T Response;
        public string Error;
    }

    public static class ProviderRun
    {
        /// <summary>
        /// Starts a provider and waits for its RequestComplete, keeping any Err feedback.
        /// </summary>
        public static ProviderResult<T> Call<T>(ProviderBase<T> provider, Action start)
        {
            var result = new ProviderResult<T>();
            var done = new TaskCompletionSource<bool>();
            provider.Feedback += (s, e) => result.Error = e.Message;
            provider.RequestComplete += (s, e) => { result.StatusCode = e.StatusCode; result.Response = e.Response; done.SetResult(true); };
            start();
            if (!done.Task.Wait(TimeSpan.FromSeconds(20)))
                throw new TimeoutException("RequestComplete was not raised");
            return result;
        }
    }
}
