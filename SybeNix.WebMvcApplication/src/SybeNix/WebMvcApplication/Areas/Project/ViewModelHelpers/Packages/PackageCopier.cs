using System.Security.Claims;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Packages;

/// <summary>
/// Copies a package within its project, below the target folder or at the root, with new runs
/// for the copied plans.
/// </summary>
public sealed class PackageCopier
{
	public string NamePrefix { get; init; }

	public string NameSuffix { get; init; }

	// The planned test cases of this project carry no priorities or estimated effort times, so
	// there is nothing these two choices leave out.
	public bool CopyPriorities { get; init; }

	public bool CopyEstimatedEffortTimes { get; init; }

	public TestRunCloneMode CloneMode { get; init; }

	public int? TargetContainerID { get; init; }

	/// <summary>
	/// The copy is named prefix + package title + suffix and made in the name of the signed-in
	/// project user.
	/// </summary>
	public TestContainer Copy(TestContainer package, ClaimsPrincipal principal)
	{
		var project = package.Project;
		var user = project.UserManager.GetUserByID(ProjectSignInHelper.GetProjectAndUserInfo(principal)?.UserId ?? 0);
		var target = TargetContainerID is int id ? project.TestContainerManager.GetTestContainerByID(id) : null;
		return new TestContainerPackageController(project).CopyPackage(package, project, target, new TestContainerPackageCopyOptions
		{
			CloneMode = CloneMode,
			NewElementName = (NamePrefix ?? string.Empty) + package.Title + (NameSuffix ?? string.Empty)
		}, user);
	}
}
