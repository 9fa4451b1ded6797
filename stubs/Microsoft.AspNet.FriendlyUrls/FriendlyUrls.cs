// Stand-in for ASP.NET FriendlyUrls (Microsoft.AspNet.FriendlyUrls), written from SybeNix.WebMain's callers: extensionless URLs
// served by the .aspx page of the same path, and the desktop/mobile view switch.
using System;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.Routing;
using System.Web.UI;

namespace Microsoft.AspNet.FriendlyUrls
{
    public class FriendlyUrlSettings
    {
    }

    public static class RouteCollectionExtensions
    {
        public const string SwitchViewRouteName = "AspNet.FriendlyUrls.SwitchView";

        /// <summary>
        /// "~/a/b" is served by "~/a/b.aspx" where that file exists; "__FriendlyUrls_SwitchView/{view}" switches
        /// between the desktop and the mobile view.
        /// </summary>
        public static void EnableFriendlyUrls(this RouteCollection routes, FriendlyUrlSettings settings = null)
        {
            routes.Add(SwitchViewRouteName, new Route("__FriendlyUrls_SwitchView/{view}", new Resolvers.SwitchViewRouteHandler()));
            routes.Add(new ExtensionlessRoute());
        }
    }

    internal sealed class ExtensionlessRoute : RouteBase
    {
        public override RouteData GetRouteData(HttpContextBase httpContext)
        {
            var path = httpContext.Request.AppRelativeCurrentExecutionFilePath;
            if (string.IsNullOrEmpty(path) || path == "~/" || VirtualPathUtility.GetExtension(path) != string.Empty)
                return null;

            var pagePath = path.TrimEnd('/') + ".aspx";
            if (!HostingEnvironment.VirtualPathProvider.FileExists(pagePath))
                return null;

            return new RouteData(this, new PageRouteHandler(pagePath, false));
        }

        public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values) => null;
    }
}

namespace Microsoft.AspNet.FriendlyUrls.Resolvers
{
    public static class WebFormsFriendlyUrlResolver
    {
        internal const string ViewCookieName = "__FriendlyUrls_View";

        /// <summary>
        /// The view the user switched to, else whether the browser is a mobile device.
        /// </summary>
        public static bool IsMobileView(HttpContextBase httpContext)
        {
            var chosen = httpContext.Request.Cookies[ViewCookieName]?.Value;
            if (!string.IsNullOrEmpty(chosen))
                return string.Equals(chosen, "Mobile", StringComparison.OrdinalIgnoreCase);

            return httpContext.Request.Browser != null && httpContext.Request.Browser.IsMobileDevice;
        }
    }

    internal sealed class SwitchViewRouteHandler : IRouteHandler, IHttpHandler
    {
        public IHttpHandler GetHttpHandler(RequestContext requestContext) => this;

        public bool IsReusable => true;

        public void ProcessRequest(HttpContext context)
        {
            var view = context.Request.RequestContext.RouteData.Values["view"] as string ?? "Desktop";
            context.Response.Cookies.Add(new HttpCookie(WebFormsFriendlyUrlResolver.ViewCookieName, view) { Path = context.Request.ApplicationPath });
            var returnUrl = context.Request["ReturnUrl"];
            context.Response.Redirect(string.IsNullOrEmpty(returnUrl) || !returnUrl.StartsWith("/") ? "~/" : returnUrl, false);
        }
    }
}
