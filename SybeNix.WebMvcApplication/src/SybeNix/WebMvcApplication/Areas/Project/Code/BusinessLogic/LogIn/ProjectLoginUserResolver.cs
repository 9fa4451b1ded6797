using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LogIn;

/// <summary>
/// Resolves the single implicit user for projects that disable user-login UI.
/// </summary>
public static class ProjectLoginUserResolver
{
  /// <summary>
  /// Returns the project's configured implicit login user when user management UI is disabled.
  /// The setting points to an existing user by SAM account name and is never seeded or created.
  /// </summary>
  public static bool TryGetUserManagementDisabledLoginUser(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,out User user)
      => TryGetUserManagementDisabledLoginUser(project.Settings.IsUserManagementDisabled,project.Settings.AutoLoginUserName,name=>project.UserManager.GetUserBySamName(name,DataCacheUsage.UseCache),out user);

  /// <summary>
  /// Utility overload to make missing config / unknown user deterministic when testing.
  /// The returned user is already validated to be an existing, active login user.
  /// Callers that need a local password should additionally verify <see cref="User.IsLdapUser"/>.
  /// </summary>
  public static bool TryGetUserManagementDisabledLoginUser(bool isUserManagementDisabled,string? autoLoginUserName,
      Func<string,User> getUserBySamName,out User user)
  {
    // The user starts as NullElement so every false return still leaves a non-null user.
    user=User.NullElement;
    // Returns false unless user management is disabled and a name is configured.
    if(!isUserManagementDisabled || string.IsNullOrWhiteSpace(autoLoginUserName))
      return false;

    // Surrounding whitespace in the setting is ignored.
    var candidate=getUserBySamName(autoLoginUserName.Trim());
    // Unknown or inactive users are rejected and never created.
    if(DBObjectBase.IsNullOrEmpty(candidate) || !candidate.IsActive)
      return false;

    user=candidate;
    return true;
  }
}
