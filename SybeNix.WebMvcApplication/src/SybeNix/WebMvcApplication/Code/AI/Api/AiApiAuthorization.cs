/*
 * Grants the AI API authorization requirement only when the request's HTTP context can be resolved
 * into an AI request context. Otherwise the handler does nothing and leaves the requirement unmet,
 * so another handler or the framework's default denial decides the outcome.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;
namespace SybeNix.WebMvcApplication.Code.AI.Api;
public sealed class AiApiAuthorizationRequirement : IAuthorizationRequirement { public const string PolicyName = "AiApiPolicy"; }
public sealed class AiApiAuthorizationHandler : AuthorizationHandler<AiApiAuthorizationRequirement>
{
    private readonly AiApiRequestContextResolver _contextResolver;
    public AiApiAuthorizationHandler(AiApiRequestContextResolver contextResolver) => _contextResolver = contextResolver;
    protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, AiApiAuthorizationRequirement requirement)
    {
        // The authorization resource is turned into an HttpContext. When this yields none, the
        // requirement is left unmet.
        HttpContext? httpContext = AiApiRequestContextResolver.GetHttpContext(context.Resource);
        if (httpContext is not null && _contextResolver.Resolve(httpContext) is not null) context.Succeed(requirement);
        return Task.CompletedTask;
    }
}
