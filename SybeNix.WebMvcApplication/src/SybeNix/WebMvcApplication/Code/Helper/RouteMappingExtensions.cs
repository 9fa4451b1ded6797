/*
 * Registers Web API routes under generated names: "WebApiRoute-" plus a new GUID in its 32-digit
 * "N" form. Each call therefore adds a route whose name differs from any other.
 */
using System;
using System.Web.Http;

namespace SybeNix.WebMvcApplication.Code.Helper
{
    /// <summary>
    /// WebApi routes.
    /// </summary>
    public static class RouteMappingExtensions
    {
        public static void MapGarravioHttpRoute(this HttpRouteCollection routes, string template, object defaults)
        {
            routes.MapHttpRoute($"WebApiRoute-{Guid.NewGuid():N}", template,
                defaults);
        }

        public static void MapGarravioHttpRoute(this HttpRouteCollection routes, string template, object defaults, object constraints)
        {
            routes.MapHttpRoute($"WebApiRoute-{Guid.NewGuid():N}", template,
                defaults, constraints);
        }
    }
}
