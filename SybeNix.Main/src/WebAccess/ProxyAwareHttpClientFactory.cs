/*
 * Creates HttpClient instances, each with its own new HttpClientHandler. A handler routes requests
 * through the given proxy when one is supplied. The caller owns and disposes the returned client,
 * and disposing it also disposes the handler.
 */
using System;
using System.Net;
using System.Net.Http;

namespace SybeNix.Main.WebAccess
{
    internal static class ProxyAwareHttpClientFactory
    {
        public static HttpClient CreateForCurrentProxy(TimeSpan? timeout = null)
        {
            return Create(WebServiceManager.Current.WebProxy, timeout);
        }

        public static HttpClient Create(IWebProxy proxy, TimeSpan? timeout = null)
        {
            HttpClientHandler handler = new HttpClientHandler();
            // With a null proxy the handler keeps its default proxy settings.
            if (proxy != null)
            {
                handler.Proxy = proxy;
                handler.UseProxy = true;
            }

            HttpClient client = new HttpClient(handler);
            // Without a timeout the client keeps HttpClient's default timeout.
            if (timeout.HasValue)
            {
                client.Timeout = timeout.Value;
            }

            return client;
        }
    }
}
