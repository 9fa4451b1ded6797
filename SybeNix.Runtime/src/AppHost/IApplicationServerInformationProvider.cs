/*
 * Exposes an application server URL and a web proxy as read-only properties.
 */
using System.Net;

namespace SybeNix.Runtime.Code.AppHost
{
    public interface IApplicationServerInformationProvider
    {
        string Url { get; }
        IWebProxy Proxy { get; }
    }
}
