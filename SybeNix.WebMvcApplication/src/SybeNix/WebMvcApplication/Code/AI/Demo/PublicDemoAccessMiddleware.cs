/*
 * Keeps shared demo visitors away from administrative and sensitive project actions unless the
 * request also has an admin session. InvokeAsync takes the MVC action chosen by routing and asks
 * IsRestricted about its area, controller, action and method. Only for a restricted action does it
 * authenticate AdminScheme. Without a session it sends a sign-in challenge for Admin-area GETs and
 * a plain 403 notice otherwise. IsSharedVisitorAsync reuses the same session test when the demo
 * budget options are enabled.
 */
using System.Security.Claims;

using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.Primitives;

using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.Demo;

public sealed class PublicDemoAccessMiddleware(RequestDelegate next)
{
    public async Task InvokeAsync(HttpContext context)
    {
        // Requests without a controller action, including those with no endpoint, pass through
        // unchecked.
        ControllerActionDescriptor? action = context.GetEndpoint()?.Metadata
            .GetMetadata<ControllerActionDescriptor>();
        string? area = action?.RouteValues.TryGetValue("area", out string? actionArea) == true ? actionArea : null;
        // Short-circuiting means AdminScheme is authenticated only for restricted actions.
        if (action is null
            || !IsRestricted(area, action.ControllerName, action.ActionName, context.Request.Method)
            || await HasSeparateAdminSessionAsync(context))
        {
            await next(context);
            return;
        }
        // On GET, Admin pages other than InitialSettings get an AdminScheme challenge;
        // InitialSettings and every other method fall through to the 403 text.
        if (area == "Admin" && action.ControllerName != "InitialSettings"
            && HttpMethods.IsGet(context.Request.Method))
        {
            await context.ChallengeAsync("AdminScheme");
            return;
        }
        context.Response.StatusCode = StatusCodes.Status403Forbidden;
        context.Response.ContentType = "text/plain; charset=utf-8";
        context.Response.Headers.CacheControl = "no-store";
        await context.Response.WriteAsync(ProjectAiChatLocalization.SharedDemoAccessNotice,
            context.RequestAborted);
    }

    public static async Task<bool> IsSharedVisitorAsync(HttpContext context)
    {
        bool demo = context.RequestServices.GetRequiredService<DemoAiBudgetOptions>().Enabled;
        return demo && !await HasSeparateAdminSessionAsync(context);
    }

    private static async Task<bool> HasSeparateAdminSessionAsync(HttpContext context)
    {
        AuthenticateResult result = await context.AuthenticateAsync("AdminScheme");
        // Needs an authenticated identity issued by AdminScheme that carries IsAdmin with value
        // "true"; a successful result without such an identity does not count.
        return result.Succeeded && result.Principal.Identities.Any(identity =>
            identity.IsAuthenticated
            && identity.AuthenticationType == "AdminScheme"
            && identity.HasClaim("IsAdmin", "true"));
    }

    internal static bool IsRestricted(string? area, string? controller, string? action, string? method)
    {
        // Every Admin action is restricted except Account/Login and AdminEntry/Index, for any
        // method.
        if (area == "Admin")
            return (controller != "Account" || action != "Login")
                && (controller != "AdminEntry" || action != "Index");
        if (controller is "Mcp" or "Operations" or "WindowsClientService")
            return true;
        if (area != "Project")
            return false;
        // In Project, Account is open only for GET Login, so a POST to Login is restricted.
        // ProjectSettings is open only for GET, and TestRuns restricts only its regression-suite
        // actions. For example ("Project", "TestRuns", "Index", "POST") returns false.
        bool restricted = controller is "Account"
            ? action != "Login"
                || !HttpMethods.IsGet(method)
            : controller is "Backup" or "McpProjectApiKeys" or "ProjectUsers"
                or "ProjectAccessSettings" or "ProjectSystemSettings" or "ProjectWebAccessInvites"
                or "ProjectSendEmail" or "ProjectMailSettings" or "ProjectAiAccess"
                    ? true
                : controller is "Home" && action is "Refresh"
                    ? true
                : controller == "ProjectSettings"
                    ? !HttpMethods.IsGet(method)
                : controller == "TestRuns" && action is "RegressionSuite" or
                    "SaveRegressionSuite" or "CreateRegressionSuiteRun";
        return restricted;
    }
}
