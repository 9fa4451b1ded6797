using System;
using System.Net;

namespace BugTrackerApi.Common
{
    public sealed class BugTrackerHttpProxyProtector
    {
        /// <summary>
        /// Returns the IWebProxy to use for outgoing requests.
        /// </summary>
        public Func<IWebProxy> Proxy { get; set; }

        public Action<Action> DoProxyProtect { get; set; }
    }
}
