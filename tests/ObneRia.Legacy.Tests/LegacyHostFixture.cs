using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using NopLegacy.Web.Server;
using Xunit;

namespace ObneRia.Legacy.Tests
{
    /// <summary>The older host in-process (stubs/NopLegacy.Web), on a free port of the loopback.</summary>
    public sealed class LegacyHostFixture : IDisposable
    {
        private readonly LegacyServer server;
        public readonly HttpClient Client;

        public LegacyHostFixture()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "ObneRia.sln")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var url = "http://127.0.0.1:" + port + "/";
            server = new LegacyServer(url, Path.Combine(dir, "stubs", "NopLegacy.Web"));
            server.Start();
            Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(url) };
        }

        public void Dispose()
        {
            Client.Dispose();
            server.Dispose();
        }
    }

    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<LegacyHostFixture>
    {
    }
}
