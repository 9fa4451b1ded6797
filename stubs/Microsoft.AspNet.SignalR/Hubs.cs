// Stand-in for the classic ASP.NET SignalR hub API (Microsoft.AspNet.SignalR), written from SybeNix.WebMain's callers: hub contexts
// whose Clients.All calls are kept as messages, which browsers fetch from "signalr/poll?since=N" (MapHubs).
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web;
using System.Web.Routing;
using System.Web.Script.Serialization;

namespace Microsoft.AspNet.SignalR
{
    /// <summary>
    /// A hub: clients are told of server events through its context's <see cref="IHubContext.Clients"/>.
    /// </summary>
    public abstract class Hub
    {
    }

    public interface IHubContext
    {
        IHubConnectionContext Clients { get; }
    }

    public interface IHubConnectionContext
    {
        /// <summary>
        /// Every client: a call of any method name on it sends that call to all of them.
        /// </summary>
        dynamic All { get; }
    }

    public interface IConnectionManager
    {
        IHubContext GetHubContext<T>() where T : Hub;
    }

    public static class GlobalHost
    {
        public static IConnectionManager ConnectionManager { get; } = new ConnectionManager();
    }

    /// <summary>
    /// One client call: hub, method and arguments, numbered in the order they were sent.
    /// </summary>
    public sealed class HubMessage
    {
        public long Id { get; set; }
        public string Hub { get; set; }
        public string Method { get; set; }
        public object[] Args { get; set; }
    }

    /// <summary>
    /// The calls sent to clients; the latest <see cref="Capacity"/> are kept for clients to fetch.
    /// </summary>
    public static class HubMessageBus
    {
        public const int Capacity = 1000;
        private static readonly List<HubMessage> Messages = new List<HubMessage>();
        private static long _lastId;

        public static void Send(string hub, string method, object[] args)
        {
            lock (Messages)
            {
                Messages.Add(new HubMessage { Id = ++_lastId, Hub = hub, Method = method, Args = args });
                if (Messages.Count > Capacity)
                    Messages.RemoveAt(0);
            }
        }

        public static long LastId
        {
            get { lock (Messages) return _lastId; }
        }

        public static HubMessage[] Since(long id)
        {
            lock (Messages)
                return Messages.Where(m => m.Id > id).ToArray();
        }
    }

    internal sealed class ConnectionManager : IConnectionManager
    {
        public IHubContext GetHubContext<T>() where T : Hub => new HubContext(typeof(T).Name);
    }

    internal sealed class HubContext : IHubContext, IHubConnectionContext
    {
        private readonly string _hub;

        public HubContext(string hub) => _hub = hub;

        public IHubConnectionContext Clients => this;

        public dynamic All => new ClientProxy(_hub);
    }

    internal sealed class ClientProxy : DynamicObject
    {
        private readonly string _hub;

        public ClientProxy(string hub) => _hub = hub;

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            HubMessageBus.Send(_hub, binder.Name, args);
            result = null;
            return true;
        }
    }

    /// <summary>
    /// Answers "signalr/poll?since=N" with the messages sent after N and the last message number, as JSON.
    /// </summary>
    public sealed class HubPollHandler : IHttpHandler, IRouteHandler
    {
        public bool IsReusable => true;

        public IHttpHandler GetHttpHandler(RequestContext requestContext) => this;

        public void ProcessRequest(HttpContext context)
        {
            long.TryParse(context.Request["since"], out var since);
            var last = HubMessageBus.LastId;
            context.Response.ContentType = "application/json";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.Write(new JavaScriptSerializer().Serialize(new { last, messages = since < 0 ? new HubMessage[0] : HubMessageBus.Since(since) }));
        }
    }
}

namespace System.Web.Routing
{
    public static class SignalRRouteExtensions
    {
        /// <summary>
        /// Serves the hubs' messages under "signalr/".
        /// </summary>
        public static RouteBase MapHubs(this RouteCollection routes)
        {
            var route = new Route("signalr/poll", new Microsoft.AspNet.SignalR.HubPollHandler());
            routes.Add("signalr.hubs", route);
            return route;
        }
    }
}
