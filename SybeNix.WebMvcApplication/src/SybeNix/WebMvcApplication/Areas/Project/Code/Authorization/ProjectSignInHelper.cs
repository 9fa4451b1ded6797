using System.Globalization;
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;

/// <summary>
/// Who is signed in to the project area: the project's unique ID, the user's ID and the ID of
/// this sign-in session.
/// </summary>
public sealed class ProjectAndUserSignedInInfo
{
    public string ProjectUnique { get; init; } = string.Empty;
    public int UserId { get; init; }
    public string? SessionId { get; init; }
}

/// <summary>
/// The "ProjectScheme" cookie sign-in: an identity named "ProjectUser" that carries the project,
/// the user and a fresh session ID.
/// </summary>
public static class ProjectSignInHelper
{
    public const string SchemeName = "ProjectScheme";
    public const string ProjectUserName = "ProjectUser";
    private const string ProjectUniqueClaim = "ProjectUnique";
    private const string UserIdClaim = "ProjectUserId";
    private const string SessionIdClaim = "ProjectSessionId";

    public static Task SignInProjectAsync(HttpContext context, string projectUnique, int userId)
    {
        var identity = new ClaimsIdentity(SchemeName);
        identity.AddClaim(new Claim(identity.NameClaimType, ProjectUserName));
        identity.AddClaim(new Claim(ProjectUniqueClaim, projectUnique));
        identity.AddClaim(new Claim(UserIdClaim, userId.ToString(CultureInfo.InvariantCulture)));
        identity.AddClaim(new Claim(SessionIdClaim, Guid.NewGuid().ToString("N")));
        return context.SignInAsync(SchemeName, new ClaimsPrincipal(identity));
    }

    public static Task SignOutProjectAsync(HttpContext context) => context.SignOutAsync(SchemeName);

    public static ProjectAndUserSignedInInfo? GetProjectAndUserInfo(this HttpContext? context) =>
        context == null ? null : GetProjectAndUserInfo(context.User);

    /// <summary>
    /// Null unless the principal holds an authenticated project sign-in with a project and a
    /// positive user ID.
    /// </summary>
    public static ProjectAndUserSignedInInfo? GetProjectAndUserInfo(ClaimsPrincipal? principal)
    {
        ClaimsIdentity? identity = principal?.Identities.FirstOrDefault(i =>
            i.IsAuthenticated && i.AuthenticationType == SchemeName && i.Name == ProjectUserName);
        string? projectUnique = identity?.FindFirst(ProjectUniqueClaim)?.Value;
        if (string.IsNullOrWhiteSpace(projectUnique)
            || !int.TryParse(identity!.FindFirst(UserIdClaim)?.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int userId)
            || userId <= 0)
        {
            return null;
        }

        return new ProjectAndUserSignedInInfo
        {
            ProjectUnique = projectUnique,
            UserId = userId,
            SessionId = identity.FindFirst(SessionIdClaim)?.Value
        };
    }

    /// <summary>
    /// The user must exist and be active, and the principal must be signed in to the project.
    /// </summary>
    public static bool IsActiveProjectUser(ClaimsPrincipal? principal, User? user) =>
        !DBObjectBase.IsNullOrEmpty(user) && user!.IsActive
        && GetProjectAndUserInfo(principal)?.UserId == user.ID;
}
