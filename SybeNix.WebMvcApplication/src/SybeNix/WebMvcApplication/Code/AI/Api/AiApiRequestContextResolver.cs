using System.Globalization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;

namespace SybeNix.WebMvcApplication.Code.AI.Api;

/// <summary>
/// Builds the AI request context from the signed-in principal only: a signed-in server
/// administrator, a project user (project and user taken from the sign-in claims), or the service
/// API key. Anything else yields no context.
/// </summary>
public sealed class AiApiRequestContextResolver
{
    public static HttpContext? GetHttpContext(object? resource) => resource switch
    {
        HttpContext httpContext => httpContext,
        AuthorizationFilterContext filterContext => filterContext.HttpContext,
        _ => null
    };

    public AiRequestContext? Resolve(HttpContext? httpContext)
    {
        var principal = httpContext?.User;
        if (principal?.Identity?.IsAuthenticated != true)
            return null;

        if (principal.HasClaim("IsAdmin", "true"))
            return new AiRequestContext { CallerKind = AiCallerKind.Admin, UserReference = principal.Identity.Name, IsServerAdministrator = true };

        var info = ProjectSignInHelper.GetProjectAndUserInfo(httpContext);
        if (info != null)
        {
            return new AiRequestContext
            {
                CallerKind = AiCallerKind.Web,
                ProjectReference = info.ProjectUnique.ToString(),
                UserReference = info.UserId.ToString(CultureInfo.InvariantCulture)
            };
        }

        return principal.Identity.AuthenticationType == "ApiKeyAuthentication"
            ? new AiRequestContext { CallerKind = AiCallerKind.WindowsClient, UserReference = principal.Identity.Name }
            : null;
    }
}
