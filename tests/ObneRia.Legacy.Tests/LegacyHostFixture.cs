using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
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
            client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(url) };
        }

        public string Get(string path)
        {
            var response = client.GetAsync(path).Result;
            var body = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException(path + ": " + (int)response.StatusCode + "\n" + Regex.Replace(body, "<[^>]*>", string.Empty));
            }
            return body;
        }

        public HttpResponseMessage Post(string path, params string[] pairs)
        {
            var form = new List<KeyValuePair<string, string>>();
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

        /// <summary>An object of the test assembly made in the web application's domain.</summary>
        public T InApp<T>() where T : MarshalByRefObject
        {
            return (T)server.Domain.CreateInstanceFromAndUnwrap(typeof(T).Assembly.Location, typeof(T).FullName);
        }

        public void Dispose()
        {
            client.Dispose();
            server.Dispose();
        }
    }

    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<LegacyHostFixture>
    {
    }
}
