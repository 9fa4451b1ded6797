using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Code.Authorization.ScimOffboarding;

public interface IScimOffboardingDirectory
{
    /// <summary>
    /// The returned project is IDisposable, so callers must dispose it, for example with a using
    /// block, after their reads and changes.
    /// </summary>
    IScimOffboardingProject Open(Guid projectId, string authority);
}

/// <summary>
/// Reads, deactivates and provisions SCIM accounts in one opened project, and reads or changes its
/// groups for the listed users.
/// </summary>
public interface IScimOffboardingProject : IDisposable
{
    ProjectScimAccount Read(Guid userId);
    ProjectScimAccount Deactivate(Guid userId);
    ProjectScimProvisionedAccount Provision(ScimOffboardingBinding binding);
    ProjectScimGroup ReadGroup(
        ProjectScimGroupBinding binding,
        IReadOnlyList<Guid> users);
    ProjectScimGroup ChangeGroup(
        string authority,
        ProjectScimGroupBinding binding,
        IReadOnlyList<Guid> users,
        ProjectScimGroupChange change,
        IReadOnlyList<Guid> members);
}
