// Stand-in for Mono's xsp4: serves an ASP.NET application folder on one address and port, as
// "xsp4 --address 127.0.0.1 --port 8080 --root <folder>" does. The requests come in through HttpListener and are
// handed to ASP.NET (HttpRuntime) in the application's own domain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Xsp4Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string address = "0.0.0.0", root = Directory.GetCurrentDirectory();
            var port = 8080;
            // Only --address, --port and --root are read; other xsp4 options, such as
            // --applications or --nonstop, are skipped without a message, and a flag given last
            // with no value after it is ignored.
            for (var i = 0; i + 1 < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--address": address = args[++i]; break;
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--root": root = Path.GetFullPath(args[++i]); break;
                }
            }

            // ASP.NET creates the application's domain from the folder; the host class comes from its bin folder.
            var bin = Path.Combine(root, "bin");
            Directory.CreateDirectory(bin);
            File.Copy(typeof(Program).Assembly.Location, Path.Combine(bin, Path.GetFileName(typeof(Program).Assembly.Location)), true);
            _root = root;
            _application = createApplication();

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://{(address == "0.0.0.0" ? "*" : address)}:{port}/");
            listener.Start();
            Console.WriteLine($"Listening on address: {address}");
            Console.WriteLine($"Root directory: {root}");
            Console.WriteLine($"Listening on port: {port}");
            // The loop runs until the process is killed, unlike xsp4, which stops when Return is
            // pressed unless --nonstop is given.
            while (true)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => serve(context));
            }
        }

        private static string _root;
        private static Application _application;

        private static Application createApplication() => (Application)ApplicationHost.CreateApplicationHost(typeof(Application), "/", _root);

        /// <summary>
        /// ASP.NET ends the application's domain when its files change; the next request starts it again.
        /// </summary>
        private static Answer process(string method, string rawUrl, string[][] headers, byte[] body, string remoteAddress, int localPort)
        {
            var application = _application;
            try
            {
                return application.Process(method, rawUrl, headers, body, remoteAddress, localPort);
            }
            catch (AppDomainUnloadedException)
            {
                lock (typeof(Program))
                {
                    if (_application == application)
                        _application = createApplication();
                }

                return _application.Process(method, rawUrl, headers, body, remoteAddress, localPort);
            }
        }

        private static void serve(HttpListenerContext context)
        {
            try
            {
                byte[] body;
                using (var memory = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(memory);
                    body = memory.ToArray();
                }

                var headers = context.Request.Headers.AllKeys.Select(name => new[] { name, context.Request.Headers[name] }).ToArray();
                var answer = process(context.Request.HttpMethod, context.Request.RawUrl, headers, body,
                    context.Request.RemoteEndPoint?.Address.ToString() ?? "127.0.0.1", context.Request.LocalEndPoint?.Port ?? 80);
                context.Response.StatusCode = answer.Status;
                foreach (var header in answer.Headers)
                {
                    if (string.Equals(header[0], "Content-Length", StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (string.Equals(header[0], "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        context.Response.ContentType = header[1];
                        // ASP.NET writes its pages in UTF-8.
                        if (header[1].StartsWith("text/", StringComparison.OrdinalIgnoreCase))
                            context.Response.ContentEncoding = System.Text.Encoding.UTF8;
                    }
                    else
                        context.Response.Headers.Add(header[0], header[1]);
                }

                context.Response.ContentLength64 = answer.Body.Length;
                context.Response.OutputStream.Write(answer.Body, 0, answer.Body.Length);
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
                try
                {
                    context.Response.StatusCode = 500;
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                try
                {
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }
    }

    [Serializable]
    public sealed class Answer
    {
        public int Status = 200;
        public List<string[]> Headers = new List<string[]>();
        public byte[] Body = new byte[0];
    }

    /// <summary>
    /// Lives in the application's domain and runs each request through ASP.NET.
    /// </summary>
    public sealed class Application : MarshalByRefObject
    {
        public override object InitializeLifetimeService() => null;

        public Answer Process(string method, string rawUrl, string[][] headers, byte[] body, string remoteAddress, int localPort)
        {
            var request = new WorkerRequest(method, rawUrl, headers, body, remoteAddress, localPort);
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne(TimeSpan.FromMinutes(5));
            return request.Answer;
        }
    }

    internal sealed class WorkerRequest : SimpleWorkerRequest
    {
        private readonly string _method;
        private readonly string _rawUrl;
        private readonly string _path;
        private readonly string _query;
        private readonly string[][] _headers;
        private readonly byte[] _body;
        private readonly string _remoteAddress;
        private readonly int _localPort;
        private readonly MemoryStream _output = new MemoryStream();

        public WorkerRequest(string method, string rawUrl, string[][] headers, byte[] body, string remoteAddress, int localPort)
            : base(pathOf(rawUrl).TrimStart('/'), queryOf(rawUrl), TextWriter.Null)
        {
            _method = method;
            _rawUrl = rawUrl;
            _path = HttpUtility.UrlDecode(pathOf(rawUrl));
            _query = queryOf(rawUrl);
            _headers = headers;
            _body = body;
            _remoteAddress = remoteAddress;
            _localPort = localPort;
        }

        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        public readonly Answer Answer = new Answer();

        private static string pathOf(string rawUrl) => rawUrl.Split('?')[0];

        private static string queryOf(string rawUrl) => rawUrl.Contains("?") ? rawUrl.Substring(rawUrl.IndexOf('?') + 1) : string.Empty;

        public override string GetHttpVerbName() => _method;
        public override string GetRawUrl() => _rawUrl;
        public override string GetUriPath() => _path;
        public override string GetQueryString() => _query;
        public override string GetFilePath() => _path;
        public override string GetPathInfo() => string.Empty;
        public override string GetFilePathTranslated() => Path.Combine(HttpRuntime.AppDomainAppPath, _path.TrimStart('/'));
        public override string GetRemoteAddress() => _remoteAddress;
        public override string GetLocalAddress() => "127.0.0.1";
        public override int GetLocalPort() => _localPort;
        public override string GetServerName() => "127.0.0.1";
        public override byte[] GetPreloadedEntityBody() => _body;
        public override bool IsEntireEntityBodyIsPreloaded() => true;
        public override int GetTotalEntityBodyLength() => _body.Length;
        public override int GetPreloadedEntityBodyLength() => _body.Length;
        public override int ReadEntityBody(byte[] buffer, int size) => 0;

        public override string GetKnownRequestHeader(int index) => header(GetKnownRequestHeaderName(index));

        public override string GetUnknownRequestHeader(string name) => header(name);

        public override string[][] GetUnknownRequestHeaders()
            => _headers.Where(h => GetKnownRequestHeaderIndex(h[0]) < 0).ToArray();

        private string header(string name) => _headers.FirstOrDefault(h => string.Equals(h[0], name, StringComparison.OrdinalIgnoreCase))?[1];

        public override void SendStatus(int statusCode, string statusDescription) => Answer.Status = statusCode;

        public override void SendKnownResponseHeader(int index, string value) => Answer.Headers.Add(new[] { GetKnownResponseHeaderName(index), value });

        public override void SendUnknownResponseHeader(string name, string value) => Answer.Headers.Add(new[] { name, value });

        public override void SendResponseFromMemory(byte[] data, int length) => _output.Write(data, 0, length);

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using var file = File.OpenRead(filename);
            file.Position = offset;
            var buffer = new byte[length < 0 ? file.Length - offset : length];
            var read = file.Read(buffer, 0, buffer.Length);
            _output.Write(buffer, 0, read);
        }

        /// <summary>
        /// Nothing is sent here: the output stays in memory until EndOfRequest, and the response
        /// then goes out whole with a Content-Length, where xsp4 sends output to the client as
        /// ASP.NET flushes it.
        /// </summary>
        public override void FlushResponse(bool finalFlush)
        {
        }

        public override void EndOfRequest()
        {
            Answer.Body = _output.ToArray();
            Done.Set();
        }
    }
}
