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
    [Serializable]
    public class RequestData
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

    [Serializable]
    public class ResponseData
    {
        public int Status = 200;
        public string StatusText = "OK";
        public List<string[]> Headers = new List<string[]>();
        public byte[] Body;
    }

    /// <summary>The object living in the web application's domain; runs one request at a time through ASP.NET.</summary>
    public class AppHost : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public ResponseData Process(RequestData request)
        {
            var worker = new WorkerRequest(request);
            HttpRuntime.ProcessRequest(worker);
            if (!worker.Done.WaitOne(TimeSpan.FromMinutes(5)))
            {
                worker.Response.Status = 504;
                worker.Response.StatusText = "Timeout";
            }
            worker.Response.Body = worker.Output.ToArray();
            return worker.Response;
        }

        public void Shutdown()
        {
            HttpRuntime.UnloadAppDomain();
        }
    }

    internal class WorkerRequest : SimpleWorkerRequest
    {
        private readonly RequestData request;
        public readonly ResponseData Response = new ResponseData();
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
            Response.Status = statusCode;
            Response.StatusText = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            Response.Headers.Add(new[] { GetKnownResponseHeaderName(index), value });
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            Response.Headers.Add(new[] { name, value });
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
                var data = new RequestData
                {
                    Method = req.HttpMethod,
                    Path = req.Url.AbsolutePath,
                    Query = req.Url.Query.TrimStart('?'),
                    Headers = req.Headers.AllKeys.Select(k => new[] { k, req.Headers[k] }).ToArray(),
                    Body = body.ToArray(),
                    RemoteAddress = req.RemoteEndPoint.Address.ToString(),
                    LocalAddress = req.LocalEndPoint.Address.ToString(),
                    LocalPort = req.LocalEndPoint.Port,
                    ServerName = url.Host
                };
                var answer = host.Process(data);
                res.StatusCode = answer.Status;
                res.StatusDescription = answer.StatusText ?? string.Empty;
                foreach (var header in answer.Headers)
                {
                    switch (header[0].ToLowerInvariant())
                    {
                        case "content-length":
                        case "transfer-encoding":
                        case "connection":
                        case "keep-alive":
                            break;
                        case "content-type":
                            res.ContentType = header[1];
                            break;
                        default:
                            res.Headers.Add(header[0], header[1]);
                            break;
                    }
                }
                res.ContentLength64 = answer.Body.Length;
                res.OutputStream.Write(answer.Body, 0, answer.Body.Length);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                res.StatusCode = 500;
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
