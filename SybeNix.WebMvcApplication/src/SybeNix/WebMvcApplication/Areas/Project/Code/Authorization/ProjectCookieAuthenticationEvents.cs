/*
 * Rechecks each principal carried by the project cookie when the cookie handler validates it.
 * ValidatePrincipal builds a ProjectAppManager from the injected services and asks
 * ProjectAuthorizationHandler whether the principal is still a logged-in project user. If it is
 * not, the principal is rejected and the "ProjectScheme" sign-in is ended.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.PolicyBased;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;

public sealed class ProjectCookieAuthenticationEvents : CookieAuthenticationEvents
{
    private readonly IHttpContextAccessor httpContextAccessor;
    private readonly IAppSettings settings;
    private readonly IProjectAppRepositories repositories;
    private readonly IAppEnvironment environment;
    private readonly ILogger<ProjectCookieAuthenticationEvents> logger;
    private readonly IMemoryCaching memoryCaching;

    public ProjectCookieAuthenticationEvents(
        IHttpContextAccessor httpContextAccessor,
        IAppSettings settings,
        IProjectAppRepositories repositories,
        IAppEnvironment environment,
        ILogger<ProjectCookieAuthenticationEvents> logger,
        IMemoryCaching memoryCaching)
    {
        this.httpContextAccessor = httpContextAccessor;
        this.settings = settings;
        this.repositories = repositories;
        this.environment = environment;
        this.logger = logger;
        this.memoryCaching = memoryCaching;
    }

    public override async Task ValidatePrincipal(CookieValidatePrincipalContext context)
    {
        // A fresh manager is built on every validation from the same injected dependencies.
        ProjectAppManager projectAppManager = new(
            httpContextAccessor,
            settings,
            repositories,
            environment,
            logger,
            memoryCaching);

        bool authorized = await ProjectAuthorizationHandler.IsProjectUserLoggedIn(context.Principal, projectAppManager);
        if (authorized)
            return;

        // Rejecting the principal only makes this request unauthenticated. Signing out also clears
        // the scheme's cookie, so later requests stop presenting it.
        context.RejectPrincipal();
        await context.HttpContext.SignOutAsync("ProjectScheme");
    }
}
