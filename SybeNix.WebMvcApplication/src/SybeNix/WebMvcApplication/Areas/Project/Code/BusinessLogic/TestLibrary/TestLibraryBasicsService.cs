/*
 * Applies edits to test units and test cases only after a permission check. Each update method
 * first calls CanUpdate, which needs both that the tree controller lets the user view the item and
 * that HasFullAccess grants write rights. If either check fails, a Denied result is returned and
 * nothing is changed. Accepted edits set fields on the item, store it with the caller's expected
 * edit fingerprint and return Updated with that item. Test case edits run inside a version change
 * scope that is completed at the end.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.Tags;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Services for editing the basic data of test units and test cases.
/// </summary>
public sealed class TestLibraryBasicsService
{
	/// <summary>
	/// Checks whether the user may update the test unit.
	/// </summary>
	public bool CanUpdate(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User? user, TestUnit unit)
	{
		TestUnitTreeController controller = new(project, user);
		// The view check comes first, so the write-permission lookup runs only for items the user
		// can see.
		return controller.CanViewTestUnit(unit) && HasFullAccess(project, user, unit);
	}

	/// <summary>
	/// Checks whether the user may update the test case.
	/// </summary>
	public bool CanUpdate(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User? user, TestCase testCase)
	{
		TestCaseTreeController controller = new(project, user);
		return controller.CanViewTestCase(testCase) && HasFullAccess(project, user, testCase);
	}

	/// <summary>
	/// Updates title, description and archive state of a test unit.
	/// </summary>
	public TestLibraryBasicsUpdateResult<TestUnit> UpdateTestUnit(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User? user, TestUnit unit, string title, string? descriptionHtml = null, bool updateDescription = false, string? expectedEditFingerprint = null, bool? isArchive = null)
	{
		if (CanUpdate(project, user, unit) == false)
		{
			return TestLibraryBasicsUpdateResult<TestUnit>.Denied();
		}

		unit.Title = title;
		// The archive flag is assigned only when a value is passed and it differs from the current
		// state.
		if (isArchive.HasValue && unit.IsArchive != isArchive.Value)
		{
			unit.IsArchive = isArchive.Value;
		}

		if (updateDescription)
		{
			// Null HTML becomes an empty description. Image URLs are mapped to placeholders before
			// the description is stored.
			unit.DescriptionRaw = FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(unit, descriptionHtml ?? string.Empty);
		}

		// The caller's fingerprint is passed to the store so it can check for conflicting edits.
		unit.Store(new DBObjectStoreOptions
		{
			ExpectedEditFingerprint = expectedEditFingerprint
		});
		return TestLibraryBasicsUpdateResult<TestUnit>.Updated(unit);
	}

	/// <summary>
	/// Updates title, description, tags and estimated duration of a test case.
	/// </summary>
	public TestLibraryBasicsUpdateResult<TestCase> UpdateTestCase(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User? user, TestCase testCase, string title, string? descriptionHtml = null, bool updateDescription = false, int? estimatedDurationMinutes = null, string? tags = null, bool updateMoreSettings = false, string? expectedEditFingerprint = null)
	{
		if (CanUpdate(project, user, testCase) == false)
		{
			return TestLibraryBasicsUpdateResult<TestCase>.Denied();
		}

		using TestCaseVersionChangeScope? versionChangeScope = TestLibraryVersionChange.Begin(testCase, user);
		testCase.Title = title;
		// The description changes only when both flags are set. updateDescription alone has no
		// effect here.
		if (updateMoreSettings && updateDescription)
		{
			testCase.DescriptionRaw = FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(testCase, descriptionHtml ?? string.Empty);
		}
		if (estimatedDurationMinutes.HasValue)
		{
			// Negative input is clamped, so -5 minutes is stored as a zero duration.
			testCase.EstimatedDuration = TimeSpan.FromMinutes(Math.Max(0, estimatedDurationMinutes.Value));
		}

		testCase.Store(new DBObjectStoreOptions
		{
			ExpectedEditFingerprint = expectedEditFingerprint
		});
		// Tags are applied after Store. A null tags string leaves the existing tags unchanged.
		if (updateMoreSettings && tags != null)
		{
			TagHelper.SetTags(tags, testCase);
		}
		// This line is reached only if storing and tagging finished without an exception.
		versionChangeScope?.Complete();

		return TestLibraryBasicsUpdateResult<TestCase>.Updated(testCase);
	}

	/// <summary>
	/// Checks full write permission on the given item.
	/// </summary>
	private static bool HasFullAccess(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User? user, DBObjectBase item)
	{
		// Any one of three conditions grants access: user management is disabled, the user holds
		// one of the listed roles, or the user has Full permission on the item, checked including
		// its children.
		return project.Settings.IsUserManagementDisabled || user.HasRole(UserRole.ProjectAdministrator, UserRole.TesManagementRole) || project.ObjectPermissionManager.HasUserPermissionOnObject(user, item, AllowedObjectPermissions.Full, ChildCheckMode.CheckChildren);
	}
}
