/*
 * Hosts the web stub in-process on a free loopback port and gives tests a blocking HTTP client
 * plus a way to create objects inside the server's application domain. HostCollection ties the
 * fixture to the "host" collection, so xUnit creates one fixture, shares it among every class in
 * that collection and disposes it at the end. LegacyServerTests instead starts the stub's console
 * executable under mono as a separate process and talks raw HTTP to it over TCP.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using NopLegacy.Web.Server;
using Xunit;

namespace ObneRia.Legacy.Tests
{
    /// <summary>The older host in-process (stubs/NopLegacy.Web), on a free port of the loopback.</summary>
    public sealed class LegacyHostFixture : IDisposable
    {
        private readonly LegacyServer server;
        private readonly HttpClient client;

        public LegacyHostFixture()
        {
            var url = "http://127.0.0.1:" + FreePort() + "/";
            server = new LegacyServer(url, Path.Combine(Root(), "stubs", "NopLegacy.Web"));
            server.Start();
            // Redirects are not followed, so tests can see 302 answers and Location headers. The
            // trailing "/" on the base address makes relative paths such as "Admin/Plugin/List"
            // resolve under the root.
            client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(url) };
        }

        /// <summary>The repository's folder (that of ObneRia.sln).</summary>
        public static string Root()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "ObneRia.sln")))
            {
                // Trimming the trailing '/' is needed because GetDirectoryName would otherwise
                // return the same folder. If no ancestor holds the solution, dir finally becomes
                // null and Path.Combine throws.
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return dir;
        }

        public static int FreePort()
        {
            // Binding to port 0 lets the system pick a port. It is released again before the
            // server binds it, so it is only known to have been free at that moment.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public string Get(string path)
        {
            var response = client.GetAsync(path).Result;
            var body = response.Content.ReadAsStringAsync().Result;
            // Any status outside 200–299 throws, including redirects, with the status and the body
            // stripped of tags. So Get returns only successful bodies.
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException(path + ": " + (int)response.StatusCode + "\n" + Regex.Replace(body, "<[^>]*>", string.Empty));
            }
            return body;
        }

        public HttpResponseMessage Post(string path, params string[] pairs)
        {
            var form = new List<KeyValuePair<string, string>>();
            // Arguments alternate name and value, and a name may repeat to post several values. An
            // odd count throws when pairs[i + 1] is read. Unlike Get, Post never checks the
            // status.
            for (int i = 0; i < pairs.Length; i += 2)
            {
                form.Add(new KeyValuePair<string, string>(pairs[i], pairs[i + 1]));
            }
            return client.PostAsync(path, new FormUrlEncodedContent(form)).Result;
        }

        public string PostText(string path, params string[] pairs)
        {
            return Post(path, pairs).Content.ReadAsStringAsync().Result;
        }

        public HttpResponseMessage Post(string path, HttpContent content)
        {
            return client.PostAsync(path, content).Result;
        }

        public Uri Address
        {
            get { return client.BaseAddress; }
        }

        public HttpResponseMessage Send(HttpRequestMessage request)
        {
            return client.SendAsync(request).Result;
        }

        /// <summary>An object of the test assembly made in the web application's domain.</summary>
        public T InApp<T>() where T : MarshalByRefObject
        {
            // Loads the test assembly from its file into the server's domain and returns a proxy,
            // so calls on the object run inside the web application.
            return (T)server.Domain.CreateInstanceFromAndUnwrap(typeof(T).Assembly.Location, typeof(T).FullName);
        }

        public void Dispose()
        {
            client.Dispose();
            server.Dispose();
        }
    }

    /// <summary>The older start (the console server) as its own process.</summary>
    public class LegacyServerTests
    {
        private static string Send(int port, string request)
        {
            using (var tcp = new TcpClient("127.0.0.1", port))
            {
                var bytes = Encoding.ASCII.GetBytes(request);
                tcp.GetStream().Write(bytes, 0, bytes.Length);
                // Reads only the first line of the answer, which is the HTTP status line.
                return new StreamReader(tcp.GetStream()).ReadLine();
            }
        }

        [Fact]
        public void StartGoesOnServingAfterAPostWithoutContentLength()
        {
            var port = LegacyHostFixture.FreePort();
            var exe = Path.Combine(LegacyHostFixture.Root(), "stubs", "NopLegacy.Web", "bin", "NopLegacy.Web.exe");
            using (var server = Process.Start(new ProcessStartInfo("mono", exe + " --urls http://127.0.0.1:" + port) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                try
                {
                    // Waits for the server's first line of output before connecting, as the sign
                    // that it has started.
                    server.StandardOutput.ReadLine();
                    // A POST with no Content-Length is answered 411. The later GET checks that the
                    // server still serves requests after that.
                    Assert.StartsWith("HTTP/1.1 411", Send(port, "POST / HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n"));
                    Thread.Sleep(1000);
                    Assert.StartsWith("HTTP/1.1 200", Send(port, "GET / HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n"));
                }
                finally
                {
                    // Kill runs even when an assertion fails, so no server process is left
                    // running.
                    server.Kill();
                }
            }
        }
    }

    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<LegacyHostFixture>
    {
    }
}
