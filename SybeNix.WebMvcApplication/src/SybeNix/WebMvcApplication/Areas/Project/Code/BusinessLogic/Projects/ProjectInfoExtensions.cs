/*
 * Resolves the signed-in project and user for a project-area MVC controller. GetCurrentProject
 * first asks ProjectRequestOperationScope for a project already placed in HttpContext.Items for
 * the same user and project. Otherwise it loads the full project, ties the loaded info's lifetime
 * to the response and verifies that the user is active. Both lookups yield null or 0 when no
 * project sign-in info exists for the request.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public static class ProjectExtensions
{
    public static SybeNix.Runtime.Code.BusinessLogic.Projects.Project GetCurrentProject(this ProjectMvcBaseController controller)
    {
        ProjectAndUserSignedInInfo info = ProjectSignInHelper.GetProjectAndUserInfo(controller.HttpContext);
        if (info != null)
        {
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project operationProject =
                ProjectRequestOperationScope.Resolve(
                    controller.HttpContext, info.ProjectUnique, info.UserId);
            // When a scope matched, loading and the active-user check below are skipped and only
            // the ViewData entries are set.
            if (operationProject != null)
            {
                controller.ViewData["ProjectName"] = operationProject.Name;
                controller.ViewData[nameof(operationProject.Settings.CommentsEnabled)] = operationProject.Settings.CommentsEnabled;
                return operationProject;
            }

            ServerProjectInfo serverProjectInfo = ServerProjectInfoCentral.GetProjectInfoByUniqueId(info.ProjectUnique, controller.Am, true);
            if (serverProjectInfo is null)
            {
                return null;
            }

            FullLoadedProjectInfo fullLoadedProjectInfo = FullProjectLoader.GetFullLoadedProjectInfo(serverProjectInfo, controller.HttpContextAccessor);
            // The loaded info is disposed when the response finishes, so the returned project
            // belongs to this request only.
            controller.Response.RegisterForDispose(fullLoadedProjectInfo);
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = fullLoadedProjectInfo.Project;
            if (project == null)
            {
                return null;
            }

            // A user missing from the project, or not active for the request's principal, ends in
            // null even though the project loaded.
            User user = project.UserManager.GetUserByID(info.UserId);
            if (!ProjectSignInHelper.IsActiveProjectUser(controller.User, user))
            {
                return null;
            }

            fullLoadedProjectInfo.TrySetCurrentUser(user);
            // Same ViewData keys as the scoped path above, so views see ProjectName and
            // CommentsEnabled whichever way the project was found.
            controller.ViewData["ProjectName"] = project.Name;
            controller.ViewData[nameof(project.Settings.CommentsEnabled)] = project.Settings.CommentsEnabled;
            return project;
        }

        return null;
    }

    public static int GetCurrentUserId(this ProjectMvcBaseController controller)
    {
        ProjectAndUserSignedInInfo info = ProjectSignInHelper.GetProjectAndUserInfo(controller.HttpContext);
        if (info != null)
        {
            return info.UserId;
        }

        // Returns 0 when no project sign-in info is found for the request.
        return 0;
    }
}

/// <summary>
/// Places a project and user id in HttpContext.Items for the span of a using block, so
/// GetCurrentProject can reuse them instead of reloading. Scopes nest, because each one remembers
/// the value it replaced.
/// </summary>
internal sealed class ProjectRequestOperationScope : IDisposable
{
    /// <summary>
    /// A private object key, so no string key used elsewhere in Items can collide with or overwrite
    /// this entry.
    /// </summary>
    private static readonly object s_key = new();
    private readonly HttpContext _context;
    private readonly object? _previous;

    internal ProjectRequestOperationScope(HttpContext context,
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, int userID)
    {
        _context = context;
        // Saved before overwriting so Dispose can put back the outer scope's entry.
        _previous = context.Items[s_key];
        context.Items[s_key] = (project, userID);
    }

    internal static SybeNix.Runtime.Code.BusinessLogic.Projects.Project Resolve(
        HttpContext context, string projectUnique, int userID)
    {
        object? raw = context.Items[s_key];
        // The user id and the project's unique id, compared case-insensitively, must both match.
        // For example, a scope for user 5 gives null to a lookup for user 7, which sends that
        // caller down the loading path.
        if (raw is ValueTuple<SybeNix.Runtime.Code.BusinessLogic.Projects.Project, int> operationProject &&
            operationProject.Item2 == userID &&
            string.Equals(operationProject.Item1.UniqueIDAsString, projectUnique,
                StringComparison.OrdinalIgnoreCase))
        {
            return operationProject.Item1;
        }

        return null;
    }

    public void Dispose()
    {
        // A null previous value is treated as having no outer scope, so the key is removed rather
        // than left holding null.
        if (_previous is null)
        {
            _context.Items.Remove(s_key);
        }
        else
        {
            _context.Items[s_key] = _previous;
        }
    }
}
