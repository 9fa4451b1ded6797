using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.Http;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>The signed-in project and user of a request; either is null when the check found none.</summary>
public sealed record ProjectAuthorizationValidationContext(Project? Project, User? CurrentUser);

/// <summary>
/// Finds the project a request is signed in to and its user, for actions that only view the project,
/// as the project controllers' own lookup (<c>GetCurrentProject</c>) does: the request's operation scope
/// first, else the project loaded for the response; a user who is no longer active gets no user.
/// </summary>
public static class ProjectAuthorizationValidationContextFactory
{
    public static ProjectAuthorizationValidationContext ViewProject(HttpContext httpContext, IAppSettings settingsSet, ProjectAppManager sharedObjects)
    {
        ProjectAndUserSignedInInfo? info = ProjectSignInHelper.GetProjectAndUserInfo(httpContext);
        if (info == null) return new(null, null);
        Project? project = ProjectRequestOperationScope.Resolve(httpContext, info.ProjectUnique, info.UserId);
        FullLoadedProjectInfo? loaded = null;
        if (project == null)
        {
            ServerProjectInfo serverProjectInfo = ServerProjectInfoCentral.GetProjectInfoByUniqueId(info.ProjectUnique, sharedObjects, true);
            if (serverProjectInfo is null) return new(null, null);
            loaded = FullProjectLoader.GetFullLoadedProjectInfo(serverProjectInfo, sharedObjects.HttpContextAccessor);
            // The loaded project is disposed together with the response.
            httpContext.Response.RegisterForDispose(loaded);
            project = loaded.Project;
            if (project == null) return new(null, null);
        }

        User? user = project.UserManager.GetUserByID(info.UserId);
        if (!ProjectSignInHelper.IsActiveProjectUser(httpContext.User, user)) return new(project, null);
        loaded?.TrySetCurrentUser(user!);
        return new(project, user);
    }
}
