/*
 * Decides which test cases the current user may see in the tree. Everything is visible when user
 * management is disabled or the user is a project manager. Otherwise the object permission manager
 * decides, either for one case with a shallow check or through a predicate captured once.
 */
using System;

using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Properties;


namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;

public sealed class TestCaseTreeController : BusinessLogicUserActionControllerBase
{
	public TestCaseTreeController(Project project, User user)
		: base(project, user)
	{
	}

	public bool CanViewTestCase(TestCase testCase)
	{
		return CanViewAllTestCases()
			|| Project.ObjectPermissionManager.HasUserPermissionOnObject(
				User,
				testCase,
				AllowedObjectPermissions.Any,
				ChildCheckMode.Shallow
			);
	}

	/// <summary>
	/// Captures the test-case visibility decision for the current user.
	/// </summary>
	/// <returns>A visibility predicate for test cases.</returns>
	public Func<TestCase, bool> CaptureVisibilityCheck()
	{
		// The role check runs once here, so callers can apply the returned predicate to many cases
		// without repeating it.
		return CanViewAllTestCases()
			? _ => true
			: Project.ObjectPermissionManager.CaptureTestLibraryReadCheck(User);
	}

	bool CanViewAllTestCases()
	{
		return Project.Settings.IsUserManagementDisabled
			|| UserManager.UserHasRole(User, UserRole.ProjectManager);
	}

}
