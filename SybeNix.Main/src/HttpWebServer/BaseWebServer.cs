using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaShortPaths;

namespace SybeNix.Main.HttpWebServer
{
    /// <summary>
    /// A small web server on a loopback port (Kestrel) that hands each request to
    /// <see cref="TryProcessRequestAsync"/>; what no override handles is answered with 404.
    /// </summary>
    public abstract class BaseWebServer : IDisposable
    {
        private IWebHost _host;

        private protected Lock ThisLock { get; } = new();

        /// <summary>The loopback port the server listens on; 0 until it runs.</summary>
        public int Port { get; private set; }

        /// <summary>The server's base URL, ending with a slash.</summary>
        public string CoreBaseFullAbsoluteUrl => $"http://127.0.0.1:{Port}/";

        /// <summary>Starts listening on a free loopback port.</summary>
        public void Start()
        {
            using (ThisLock.EnterScope())
            {
                if (_host != null) return;
                _host = new WebHostBuilder()
                    .UseKestrel(options => options.Listen(IPAddress.Loopback, 0))
                    .Configure(app => app.Run(async context =>
                    {
                        if (!await TryProcessRequestAsync(context))
                        {
                            await Send404Async(context, context.Request.Path.Value);
                        }
                    }))
                    .Build();
                _host.Start();
                var address = _host.ServerFeatures.Get<Microsoft.AspNetCore.Hosting.Server.Features.IServerAddressesFeature>().Addresses.First();
                Port = new Uri(address).Port;
                LogCentral.Current.Info($"[Web server] Listening at '{CoreBaseFullAbsoluteUrl}'.");
            }
        }

        public void Stop()
        {
            using (ThisLock.EnterScope())
            {
                _host?.Dispose();
                _host = null;
                Port = 0;
            }
        }

        public void Dispose() => Stop();

        /// <summary>Handles a request and returns true, or returns false to leave it unanswered.</summary>
        protected virtual Task<bool> TryProcessRequestAsync(HttpContext context) => Task.FromResult(false);

        protected static async Task Send404Async(HttpContext context, string filePath, string message = null)
        {
            LogCentral.Current.Info($"[Web server] Not found: '{filePath}'.");
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            AddNeverCache(context.Response);
            if (ShouldSendBody(context.Request))
            {
                context.Response.ContentType = "text/plain; charset=utf-8";
                await context.Response.WriteAsync(string.IsNullOrEmpty(message) ? "Not found." : message);
            }
        }

        protected static void AddNeverCache(HttpResponse response)
        {
            response.Headers["Cache-Control"] = "no-cache, no-store, must-revalidate";
            response.Headers["Pragma"] = "no-cache";
            response.Headers["Expires"] = "0";
        }

        protected static void CheckAddHeaders(HttpResponse response, Dictionary<string, string> additionalHeaders)
        {
            if (additionalHeaders == null) return;
            foreach (var header in additionalHeaders)
            {
                response.Headers[header.Key] = header.Value;
            }
        }

        /// <summary>A HEAD request gets the headers only.</summary>
        protected static bool ShouldSendBody(HttpRequest request) => !HttpMethods.IsHead(request.Method);

        /// <summary>The text as UTF-8 with its byte order mark.</summary>
        protected static byte[] GetBytesWithBom(string text) => Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(text)).ToArray();

        /// <summary>The path without a query or fragment and without trailing slashes.</summary>
        protected static string CleanUriEnd(string uri)
        {
            if (string.IsNullOrEmpty(uri)) return uri;
            var end = uri.IndexOfAny(['?', '#']);
            return (end < 0 ? uri : uri.Substring(0, end)).TrimEnd('/');
        }

        /// <summary>The path after the first of the given starts that it begins with (case-insensitive), without leading slashes.</summary>
        protected static string RemoveUriStart(string[] starts, string uri)
        {
            var start = starts.FirstOrDefault(uri.StartsWithNoCase);
            return (start == null ? uri : uri.Substring(start.Length)).TrimStart('/');
        }
    }
}
