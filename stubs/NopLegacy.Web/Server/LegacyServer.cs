// Stand-in for the older host's web server: an HttpListener in front of ASP.NET (ApplicationHost and
// HttpRuntime.ProcessRequest), serving the web application of this folder in its own application domain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace NopLegacy.Web.Server
{
    /// <summary>
    /// A request as it crosses into the web application's domain (only framework types cross, so the
    /// server's assembly may be loaded there more than once).
    /// </summary>
    internal class RequestData
    {
        public string Method;
        public string Path;
        public string Query;
        public string[][] Headers;
        public byte[] Body;
        public string RemoteAddress;
        public string LocalAddress;
        public int LocalPort;
        public string ServerName;
    }

    /// <summary>The object living in the web application's domain; runs one request at a time through ASP.NET.</summary>
    public class AppHost : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// request: method, path, query, remote address, local address, local port, server name;
        /// headers: names and values in turn. Gives the body, the status and the response headers.
        /// </summary>
        public byte[] Process(string[] request, string[] headers, byte[] body, out int status, out string[] responseHeaders)
        {
            var worker = new WorkerRequest(new RequestData
            {
                Method = request[0], Path = request[1], Query = request[2], RemoteAddress = request[3], LocalAddress = request[4],
                LocalPort = int.Parse(request[5]), ServerName = request[6], Body = body,
                Headers = Enumerable.Range(0, headers.Length / 2).Select(i => new[] { headers[2 * i], headers[2 * i + 1] }).ToArray()
            });
            HttpRuntime.ProcessRequest(worker);
            status = worker.Done.WaitOne(TimeSpan.FromMinutes(5)) ? worker.Status : 504;
            responseHeaders = worker.Headers.ToArray();
            return worker.Output.ToArray();
        }

        public AppDomain Domain
        {
            get { return AppDomain.CurrentDomain; }
        }

        public void Shutdown()
        {
            HttpRuntime.UnloadAppDomain();
        }
    }

    internal class WorkerRequest : SimpleWorkerRequest
    {
        private readonly RequestData request;
        public readonly List<string> Headers = new List<string>();
        public int Status = 200;
        public readonly MemoryStream Output = new MemoryStream();
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public WorkerRequest(RequestData request)
            : base(request.Path.TrimStart('/'), request.Query ?? string.Empty, TextWriter.Null)
        {
            this.request = request;
        }

        private string Header(string name)
        {
            var header = request.Headers.FirstOrDefault(h => string.Equals(h[0], name, StringComparison.OrdinalIgnoreCase));
            return header == null ? null : header[1];
        }

        public override string GetHttpVerbName() { return request.Method; }
        public override string GetUriPath() { return request.Path; }
        public override string GetFilePath() { return request.Path; }
        public override string GetPathInfo() { return string.Empty; }
        public override string GetQueryString() { return request.Query ?? string.Empty; }
        public override string GetRawUrl() { return string.IsNullOrEmpty(request.Query) ? request.Path : request.Path + "?" + request.Query; }
        public override string GetRemoteAddress() { return request.RemoteAddress; }
        public override string GetLocalAddress() { return request.LocalAddress; }
        public override int GetLocalPort() { return request.LocalPort; }
        public override string GetServerName() { return request.ServerName; }
        public override string GetKnownRequestHeader(int index) { return Header(GetKnownRequestHeaderName(index)); }
        public override string GetUnknownRequestHeader(string name) { return Header(name); }

        public override string[][] GetUnknownRequestHeaders()
        {
            return request.Headers.Where(h => GetKnownRequestHeaderIndex(h[0]) < 0).ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return request.Body; }
        public override int GetPreloadedEntityBodyLength() { return request.Body == null ? 0 : request.Body.Length; }
        public override int GetTotalEntityBodyLength() { return GetPreloadedEntityBodyLength(); }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            Status = statusCode;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            Headers.Add(GetKnownResponseHeaderName(index));
            Headers.Add(value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            Headers.Add(name);
            Headers.Add(value);
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            Output.Write(data, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = File.OpenRead(filename))
            {
                file.Seek(offset, SeekOrigin.Begin);
                var buffer = new byte[length < 0 ? file.Length - offset : length];
                int read = file.Read(buffer, 0, buffer.Length);
                Output.Write(buffer, 0, read);
            }
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unlike IIS, a flush sends nothing: the whole answer is kept in Output and is sent only
        /// after EndOfRequest, so Response.Flush reaches the client no sooner.
        /// </summary>
        public override void FlushResponse(bool finalFlush) { }

        public override void EndOfRequest()
        {
            Done.Set();
        }
    }

    /// <summary>The listener: takes requests on a URL prefix and hands each to the application's domain.</summary>
    public class LegacyServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly AppHost host;
        private readonly Uri url;

        public LegacyServer(string url, string physicalPath)
        {
            this.url = new Uri(url);
            host = (AppHost)ApplicationHost.CreateApplicationHost(typeof(AppHost), "/", Path.GetFullPath(physicalPath));
            listener.Prefixes.Add(url.TrimEnd('/') + "/");
        }

        /// <summary>
        /// The web application's domain.
        /// </summary>
        public AppDomain Domain
        {
            get { return host.Domain; }
        }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var req = context.Request;
            var res = context.Response;
            try
            {
                var body = new MemoryStream();
                if (req.HasEntityBody)
                {
                    req.InputStream.CopyTo(body);
                }
                var request = new[]
                {
                    req.HttpMethod, req.Url.AbsolutePath, req.Url.Query.TrimStart('?'), req.RemoteEndPoint.Address.ToString(),
                    req.LocalEndPoint.Address.ToString(), req.LocalEndPoint.Port.ToString(), url.Host
                };
                var headers = req.Headers.AllKeys.SelectMany(k => new[] { k, req.Headers[k] }).ToArray();
                int status;
                string[] answerHeaders;
                var answer = host.Process(request, headers, body.ToArray(), out status, out answerHeaders);
                res.StatusCode = status;
                for (int i = 0; i + 1 < answerHeaders.Length; i += 2)
                {
                    string name = answerHeaders[i], value = answerHeaders[i + 1];
                    switch (name.ToLowerInvariant())
                    {
                        case "content-length":
                        case "transfer-encoding":
                        case "connection":
                        case "keep-alive":
                            break;
                        case "content-type":
                            res.ContentType = value;
                            break;
                        default:
                            res.Headers.Add(name, value);
                            break;
                    }
                }
                res.ContentLength64 = answer.Length;
                res.OutputStream.Write(answer, 0, answer.Length);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try
                {
                    res.StatusCode = 500;
                    var text = System.Text.Encoding.UTF8.GetBytes(ex.ToString());
                    res.OutputStream.Write(text, 0, text.Length);
                }
                catch (ObjectDisposedException)
                {
                    // the listener has answered the request already (411 to a POST without a Content-Length)
                }
            }
            finally
            {
                res.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
            try
            {
                host.Shutdown();
            }
            catch (AppDomainUnloadedException)
            {
            }
        }
    }
}
