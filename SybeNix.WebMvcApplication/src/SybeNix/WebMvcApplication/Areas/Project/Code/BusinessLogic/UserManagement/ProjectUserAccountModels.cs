/*
 * Immutable records carry a project user account's target, validation outcome, mutation outcome
 * and an internal field snapshot; success on both result types derives only from the status code.
 */
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;
public sealed partial record ProjectUserAccountValidation
{
    /// <summary>
    /// True only when Code is Succeeded; any other code counts as failure, whether or not Message
    /// is set.
    /// </summary>
    public bool IsSuccess => this.Code == ProjectUserAccountCode.Succeeded;
}

public sealed partial record ProjectUserAccountMutationResult
{
    public bool IsSuccess => this.Code == ProjectUserAccountCode.Succeeded;
}

public sealed record ProjectUserAccountContext(ProjectUserAccountTarget User);
public sealed partial record ProjectUserAccountValidation(ProjectUserAccountCode Code, User User, string SamName, string Name, string Email, string Category, bool IsActive, bool AllowImplicitWindowsUserLogin, string Message = null);
public sealed partial record ProjectUserAccountMutationResult(ProjectUserAccountCode Code, User User, bool Changed, string Message = null);
/// <summary>
/// Internal snapshot of account fields that, unlike the public result records, also holds a
/// password.
/// </summary>
internal sealed record ProjectUserAccountSnapshot(string SamName, string Name, string Email, string Category, bool IsActive, bool AllowImplicitWindowsUserLogin, string Password);
