/*
 * Grants the project policy only when the request's principal carries a project sign-in, the
 * server can find that project, and the project's user with the signed-in ID exists, is active and
 * matches the claims. Each check builds its manager from the injected services, then resolves the
 * sign-in claims, the server project and the fully loaded project in that order. Any missing step
 * ends the check with false.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.PolicyBased;

/// <summary>
/// The requirement of the "project" policy: a signed-in, active user of a project this server holds.
/// </summary>
public sealed class ProjectAuthorizationRequirement : IAuthorizationRequirement;

public sealed class ProjectAuthorizationHandler(
    IHttpContextAccessor httpContextAccessor,
    IAppSettings settings,
    IProjectAppRepositories repositories,
    IAppEnvironment environment,
    ILogger<ProjectAuthorizationHandler> logger,
    IMemoryCaching memoryCaching) : AuthorizationHandler<ProjectAuthorizationRequirement>
{
    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, ProjectAuthorizationRequirement requirement)
    {
        // The manager is built again for every authorization check from the services injected into
        // the handler.
        var manager = new ProjectAppManager(httpContextAccessor, settings, repositories, environment, logger, memoryCaching);
        // On false the handler never calls Fail, so the requirement just stays unmet and other
        // handlers can still decide.
        if (await IsProjectUserLoggedIn(context.User, manager))
            context.Succeed(requirement);
    }

    /// <summary>
    /// Opens the signed-in project and checks that its user is still there and active.
    /// </summary>
    public static Task<bool> IsProjectUserLoggedIn(ClaimsPrincipal? principal, IAppManager manager)
    {
        // Null when no authenticated project identity is present, the project ID is blank or the
        // user ID is not a positive integer.
        ProjectAndUserSignedInInfo? info = ProjectSignInHelper.GetProjectAndUserInfo(principal);
        if (info == null)
            return Task.FromResult(false);

        var serverProjectInfo = ServerProjectInfoCentral.GetProjectInfoByUniqueId(info.ProjectUnique, manager, true);
        // An unknown project ends the check before anything is loaded.
        if (serverProjectInfo == null)
            return Task.FromResult(false);

        using FullLoadedProjectInfo loaded = FullProjectLoader.GetFullLoadedProjectInfo(serverProjectInfo, manager.HttpContextAccessor);
        // A project that fails to load leaves user null, and that null goes on to the active-user
        // check.
        var user = loaded.Project?.UserManager.GetUserByID(info.UserId);
        // The work is synchronous; the result is only wrapped in a completed task.
        return Task.FromResult(ProjectSignInHelper.IsActiveProjectUser(principal, user));
    }
}
