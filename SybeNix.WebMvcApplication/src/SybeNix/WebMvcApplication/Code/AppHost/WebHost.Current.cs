using Microsoft.AspNetCore.Http;
using SybeNix.Runtime.Code.AppHost;

namespace SybeNix.WebMvcApplication.Code.AppHost
{
    /// <summary>
    /// The web host by its MVC5 name (that host, <c>WebHost.cs</c>, stays out of the build): the host a request or job
    /// makes is a <see cref="Areas.Client.Code.BusinessLogic.AppHostNew.FastWebApiHost"/>; Current is the first one
    /// initialized, the host the program makes at its start.
    /// </summary>
    public abstract class WebHost(IHttpContextAccessor webContext) : RuntimeAppBaseHost(webContext)
    {
        public static WebHost Current { get; private protected set; }
    }
}
