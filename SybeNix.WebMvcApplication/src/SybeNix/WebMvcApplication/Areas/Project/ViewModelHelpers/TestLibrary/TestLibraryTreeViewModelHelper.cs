/*
 * Builds the flat list of rows that a test library tree view shows: test units, their test cases
 * and, when asked, each case's variants, each row linked to its parent row through ParentId.
 * CreateTreeItems walks the root units depth-first, and each unit adds itself, then its child
 * units recursively, then its own cases, each followed by its variants. A CaseFacts object is
 * built once per call and passed down the recursion. It holds project settings, role results and
 * three bulk SQL lookups, so per-case work does not query again. The five controllers made in the
 * constructor are bound to one project and user and answer the per-item permission flags.
 */
using System.Data;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;

using ProjectSettings = SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.ProjectSettings;

public sealed class TestLibraryTreeViewModelHelper
{
	private SybeNix.Runtime.Code.BusinessLogic.Projects.Project _project;

	private User _user;

	private readonly TestUnitTreeController _unitTreeController;

	private readonly TestCaseTreeController _caseTreeController;

	private readonly TestUnitRootUserActionsController _rootActionsController;

	private readonly TestUnitUserActionsController _unitActionsController;

	private readonly TestCaseUserActionsController _caseActionsController;

	/// <summary>
	/// Returns all-empty values unless the caller asked for extra columns and the project setting
	/// enables them. Otherwise it gathers items chained to the case in both directions. A case
	/// counts as used in a run if any planned test case is chained. It counts as successful if any
	/// result passed. The last-test columns come from the result with the latest DateStarted.
	/// </summary>
	private TestLibraryTreeAdditionalColumnValues CreateAdditionalColumns(TestCase testCase, bool includeAdditionalColumns)
	{
		if (!includeAdditionalColumns || !this._project.Settings.ShowAdditionalColumns)
		{
			return new TestLibraryTreeAdditionalColumnValues();
		}
		IChainElement[] chainedItems = ChainingManager.GetChainedItems(testCase, forward: true, backward: true);
		List<PlannedTestCaseResultItem> results = chainedItems.OfType<PlannedTestCaseResultItem>().ToList();
		List<PlannedTestCase> list = chainedItems.OfType<PlannedTestCase>().ToList();
		PlannedTestCaseResultItem plannedTestCaseResultItem = results.OrderByDescending((PlannedTestCaseResultItem x) => x.DateStarted).FirstOrDefault();
		return new TestLibraryTreeAdditionalColumnValues
		{
			UsedInTestRun = ((list.Count <= 0) ? string.Empty : "✓"),
			TestRunSuccess = (results.Any((PlannedTestCaseResultItem x) => x.TestResult?.Mode == TestResultMode.Passed) ? "✓" : string.Empty),
			LastTest = ((plannedTestCaseResultItem == null || !(plannedTestCaseResultItem.DateStarted != DateTime.MinValue)) ? string.Empty : RuntimeWebMain.Sys.DateHelper.FormatAgo(plannedTestCaseResultItem.DateStarted)),
			LastTester = FormatAdditionalColumnUser(plannedTestCaseResultItem?.UserCreated),
			LastTestRun = (plannedTestCaseResultItem?.VisualParentPath ?? string.Empty)
		};
	}

	/// <summary>
	/// Falls back from NameIntelli to ToString, and yields an empty string for a null user or one
	/// whose IsNull is set.
	/// </summary>
	private static string FormatAdditionalColumnUser(User? user)
	{
		if (user == null || user.IsNull)
		{
			return string.Empty;
		}
		if (!string.IsNullOrWhiteSpace(user.NameIntelli))
		{
			return user.NameIntelli;
		}
		return user.ToString() ?? string.Empty;
	}

	/// <summary>
	/// True only when the element's effective default attribute style exists and has at least one
	/// promoted field; a missing style or field collection gives false.
	/// </summary>
	private static bool HasPromotedAttributes(IAttributeAware attributeAware)
	{
		AttributeStyleFieldCollection? attributeStyleFieldCollection = attributeAware.EffectiveDefaultAttributeStyleForThisElement?.PromotedFields;
		return attributeStyleFieldCollection != null && attributeStyleFieldCollection.Count > 0;
	}

	/// <summary>
	/// Duplicating needs copy rights on the unit and paste rights where the unit lives. That means
	/// its parent unit, or the root level when the parent is null or empty.
	/// </summary>
	private bool CanDuplicateUnit(TestUnit unit)
	{
		if (!this._unitActionsController.CanCopyTestUnit(unit))
		{
			return false;
		}
		TestUnit parent = unit.Parent;
		if (!DBObjectBase.IsNullOrEmpty(parent))
		{
			return CanPasteIntoUnit(parent);
		}
		return this._rootActionsController.CanPaste();
	}

	private bool CanPasteIntoUnit(TestUnit unit)
	{
		return this._unitActionsController.CanPasteToTestUnit(unit);
	}

	/// <summary>
	/// Both the project-wide bug tracker check and the controller's per-unit check must pass.
	/// </summary>
	private bool CanRefreshBugTrackerStatus(TestUnit unit)
	{
		if (this.IsBugTrackerUsable())
		{
			return this._unitActionsController.CanUpdateTestCasesFromBugTracker(unit);
		}
		return false;
	}

	/// <summary>
	/// Adds the import/export right to the refresh conditions, so a unit that cannot be exported
	/// cannot be synced either.
	/// </summary>
	private bool CanSyncBugTrackerTestCases(TestUnit unit)
	{
		if (this.IsBugTrackerUsable() && this._unitActionsController.CanImportExport(unit))
		{
			return this._unitActionsController.CanUpdateTestCasesFromBugTracker(unit);
		}
		return false;
	}

	/// <summary>
	/// Importing from the bug tracker adds cases, so the unit must also allow adding test cases.
	/// </summary>
	private bool CanImportFromBugTracker(TestUnit unit)
	{
		if (this.IsBugTrackerUsable() && this._unitActionsController.CanAddTestCase(unit))
		{
			return this._unitActionsController.CanImportTestCasesFromBugTracker(unit);
		}
		return false;
	}

	/// <summary>
	/// Takes the project-level usability as a precomputed flag, so it is not re-evaluated for every
	/// case. The host module must also implement IBugTrackerModule and report this case as
	/// configurable before the controller is asked.
	/// </summary>
	private bool CanRefreshBugTrackerStatus(TestCase testCase, bool projectTrackerUsable)
	{
		if (projectTrackerUsable)
		{
			BugTrackerModuleBase? bugTrackerModule = this._project.Context.Host.BugTrackerModule;
			if (bugTrackerModule is IBugTrackerModule bugTrackerModule2)
			{
				if (bugTrackerModule2.IsConfigurable(testCase))
				{
					return this._caseActionsController.CanUpdateTestCasesFromBugTracker(testCase);
				}
				return false;
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// A module that is present and enabled counts as usable. The one exception is when its
	/// property grid provider for this project is a ProjectPropertyGridProvider, in which case that
	/// provider's IsUsable decides.
	/// </summary>
	private bool IsBugTrackerUsable()
	{
		BugTrackerModuleBase? bugTrackerModule = this._project.Context.Host.BugTrackerModule;
		if (bugTrackerModule != null && bugTrackerModule.IsEnabled)
		{
			ProjectPropertyGridProvider? projectPropertyGridProvider = bugTrackerModule.GetPropertyGridProvider(this._project) as ProjectPropertyGridProvider;
			if (projectPropertyGridProvider != null)
			{
				return projectPropertyGridProvider.IsUsable;
			}
			return true;
		}
		return false;
	}

    /// <summary>
    /// Every controller gets the same project and user, so all permission answers in one tree are
    /// for that user.
    /// </summary>
    public TestLibraryTreeViewModelHelper(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
	{
		this._project = project;
		this._user = user;
		this._unitTreeController = new TestUnitTreeController(this._project, this._user);
		this._caseTreeController = new TestCaseTreeController(this._project, this._user);
		this._rootActionsController = new TestUnitRootUserActionsController(this._project, this._user);
		this._unitActionsController = new TestUnitUserActionsController(this._project, this._user);
		this._caseActionsController = new TestCaseUserActionsController(this._project, this._user);
	}

	/// <summary>
	/// Root units are ordered by the unit type's own comparison before the recursive walk. The
	/// facts (visibility check, bug tracker usability, bulk lookups) are captured once here and
	/// shared by every unit and case.
	/// </summary>
	public List<TestLibraryTreeItemViewModel> CreateTreeItems(bool includeAdditionalColumns = false, bool includeCaseVariants = false)
	{
		List<TestLibraryTreeItemViewModel> list = new List<TestLibraryTreeItemViewModel>();
		CaseFacts facts = new CaseFacts(this._project, this._user, this._caseTreeController.CaptureVisibilityCheck(), this.IsBugTrackerUsable());
		foreach (TestUnit item in from x in this._project.TestUnitManager.GetRootTestUnits()
			orderby x
			select x)
		{
			this.AddUnit(list, item, null, includeAdditionalColumns, includeCaseVariants, facts);
		}
		return list;
	}

	/// <summary>
	/// Skips materialising the sibling list when neither direction is permitted. Otherwise it finds
	/// the item's position by ID, so a sibling that is a different instance of the same record
	/// still matches.
	/// </summary>
	private static MoveCapabilities CreateMoveCapabilities<T>(IEnumerable<T> siblings, T item, bool canMoveUp, bool canMoveDown) where T : DBObjectBase
	{
		if (!canMoveUp && !canMoveDown)
		{
			return new MoveCapabilities();
		}
		List<T> list = siblings.ToList();
		return CreateMoveCapabilities(index: list.FindIndex((T x) => x.ID == item.ID), count: list.Count, canMoveUp: canMoveUp, canMoveDown: canMoveDown);
	}

	/// <summary>
	/// Clips the permitted directions to the position. For example, index 0 of 3 with both allowed
	/// gives up=false, down=true, CanMove=true; index 2 of 3 gives up=true, down=false. A missing
	/// item (index -1) or a single sibling gives all false. First/Last mirror Up/Down.
	/// </summary>
	private static MoveCapabilities CreateMoveCapabilities(int index, int count, bool canMoveUp, bool canMoveDown)
	{
		if (index < 0 || count <= 1)
		{
			return new MoveCapabilities();
		}
		canMoveUp = canMoveUp && index > 0;
		canMoveDown = canMoveDown && index < count - 1;
		return new MoveCapabilities
		{
			CanMove = (canMoveUp || canMoveDown),
			CanMoveUp = canMoveUp,
			CanMoveDown = canMoveDown,
			CanMoveFirst = canMoveUp,
			CanMoveLast = canMoveDown
		};
	}

	/// <summary>
	/// Returns true without a per-object check when user management is disabled or the user is a
	/// project manager or administrator. Otherwise write permission on the object is checked,
	/// looking at disallowed permissions on children only.
	/// </summary>
	private bool CanWrite(DBObjectBase item)
	{
		if (!this._project.Settings.IsUserManagementDisabled && !this._user.HasRole(UserRole.ProjectManager, UserRole.Administrator))
		{
			return this._project.ObjectPermissionManager.HasUserPermissionOnObject(this._user, item, AllowedObjectPermissions.Write, ChildCheckMode.CheckOnlyDisallowedPermissions);
		}
		return true;
	}

	/// <summary>
	/// Variants are expanded only when the caller, the project setting and the user's tree setting
	/// all allow it, and the case has more than one variant; a single variant stays folded into its
	/// case.
	/// </summary>
	private bool ShouldAddCaseVariants(bool includeCaseVariants, int variantCount)
	{
		if (includeCaseVariants && this._project.Settings.UseTestVariants && this._user.ProjectSettings.TreeShowVariants)
		{
			return variantCount > 1;
		}
		return false;
	}

	/// <summary>
	/// The kind prefixes keep row IDs unique across units, cases and variants even when their
	/// database IDs are equal.
	/// </summary>
	public static string CreateUnitId(int id)
	{
		return $"unit-{id}";
	}

	public static string CreateCaseId(int id)
	{
		return $"case-{id}";
	}

	public static string CreateCaseVariantId(int id)
	{
		return $"case-variant-{id}";
	}

	public static string GetUnitCaption()
	{
		return WebUiRes.UiTestUnit_1F225811;
	}

	public static string GetCaseCaption()
	{
		return WebUiRes.UiTestCase_926CE325;
	}

	public static string GetQuickCaseCaption()
	{
		return WebUiRes.UiQuickTestCase_10C4686E;
	}

	public static string GetCaseVariantCaption()
	{
		return WebUiRes.UiVariant_BCEB847A;
	}

	/// <summary>
	/// A unit the user cannot view returns before anything is added, so its whole subtree (child
	/// units, cases, variants) is hidden too.
	/// </summary>
	private void AddUnit(List<TestLibraryTreeItemViewModel> result, TestUnit unit, string? parentId, bool includeAdditionalColumns, bool includeCaseVariants, CaseFacts facts)
	{
		if (!this._unitTreeController.CanViewTestUnit(unit))
		{
			return;
		}
		// This row ID becomes the ParentId of every child unit and case added below.
		string text = CreateUnitId(unit.ID);
		// Siblings for move position are the root units when the unit has no parent, else the
		// parent's child units, taken in that collection's order.
		MoveCapabilities moveCapabilities = CreateMoveCapabilities(DBObjectBase.IsNullOrEmpty(unit.Parent) ? this._project.TestUnitManager.GetRootTestUnits().Cast<TestUnit>() : unit.Parent.ChildTestUnits.Cast<TestUnit>(), unit, this._unitActionsController.CanMoveItemUp(unit), this._unitActionsController.CanMoveItemDown(unit));
		result.Add(new TestLibraryTreeItemViewModel
		{
			Id = text,
			ItemId = unit.ID,
			ItemKind = "unit",
			ItemTableName = unit.TableName ?? string.Empty,
			ParentId = parentId,
			Title = (unit.TitleIntelligent ?? string.Empty),
			TypeCaption = GetUnitCaption(),
			IconCssClass = "bi-folder2",
			HasDynamicAttributes = HasPromotedAttributes(unit),
			HasTestPlanReferences = this._project.TestUnitManager.HasElementOrChildrenTestPlanReferences(unit),
			CanDeleteTestPlanReferencedItems = this._project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences,
			CanEdit = this._unitActionsController.CanEditTestUnit(unit),
			CanCopy = this._unitActionsController.CanCopyTestUnit(unit),
			CanDuplicate = this.CanDuplicateUnit(unit),
			CanCut = this._unitActionsController.CanCutTestUnit(unit),
			CanDrag = this._unitActionsController.CanDragTestUnit(unit),
			CanDelete = this._unitActionsController.CanDeleteTestUnit(unit),
			CanMove = moveCapabilities.CanMove,
			CanMoveUp = moveCapabilities.CanMoveUp,
			CanMoveDown = moveCapabilities.CanMoveDown,
			CanMoveFirst = moveCapabilities.CanMoveFirst,
			CanMoveLast = moveCapabilities.CanMoveLast,
			CanExport = this._unitActionsController.CanImportExport(unit),
			CanCreateCoverageReport = this._unitActionsController.CanImportExport(unit),
			CanCreateReviewReport = this._project.Settings.ReviewSettings.EnableReview && this._unitActionsController.CanImportExport(unit),
			CanCreateDependencyReport = this._project.Settings.EnableTestCaseDependencies && this._unitActionsController.CanImportExport(unit),
			CanCreateBugTrackerReport = this.IsBugTrackerUsable() && this._unitActionsController.CanImportExport(unit),
			CanCreateRequirementLinkReport = this._project.Settings.RequirementsEnabled && this._unitActionsController.CanImportExport(unit),
			CanCreateAttachmentReport = this._unitActionsController.CanImportExport(unit),
			CanImportExcel = (this._unitActionsController.CanImportExport(unit) && this._unitActionsController.CanAddTestCase(unit)),
			CanImportFromProject = (this._unitActionsController.CanImportExport(unit) && (this._unitActionsController.CanAddTestUnit(unit) || this._unitActionsController.CanAddTestCase(unit))),
			CanImportFromBugTracker = this.CanImportFromBugTracker(unit),
			CanRefreshBugTrackerStatus = this.CanRefreshBugTrackerStatus(unit),
			CanSyncBugTrackerTestCases = this.CanSyncBugTrackerTestCases(unit),
			CanPasteTestCaseInto = this.CanPasteIntoUnit(unit),
			CanPasteTestUnitInto = this.CanPasteIntoUnit(unit),
			CanAddTestUnit = this._unitActionsController.CanAddTestUnit(unit),
			CanAddTestCase = this._unitActionsController.CanAddTestCase(unit),
			CanAddQuickTestCase = this._unitActionsController.CanAddQuickTestCase(unit),
			CanCreateTestCasesFromRequirements = (this._project.Settings.RequirementsEnabled && this._unitActionsController.CanAddTestCase(unit))
		});
		// Child units are added before this unit's cases, so within a unit, sub-units precede test
		// cases in the flat list.
		foreach (TestUnit item in from x in unit.ChildTestUnits
			orderby x
			select x)
		{
			this.AddUnit(result, item, text, includeAdditionalColumns, includeCaseVariants, facts);
		}
		TestCaseCollection childTestCases = unit.ChildTestCases;
		// Paste rights on this unit are computed once and reused for every child case's
		// CanDuplicate.
		bool canPasteIntoParent = this.CanPasteIntoUnit(unit);
		// Starts unset; the first visible case computes it and the same value is then reused for
		// all later cases of this unit.
		bool? caseHasPromotedAttributes = null;
		for (int i = 0; i < childTestCases.Count; i++)
		{
			// The index and count passed are positions in the full child case collection, which
			// drive the case's move flags.
			this.AddCase(result, childTestCases[i], text, includeAdditionalColumns, includeCaseVariants, i, childTestCases.Count, facts, canPasteIntoParent, ref caseHasPromotedAttributes);
		}
	}

	/// <summary>
	/// Invisible cases are skipped before any other work. Most flags come from the shared facts: a
	/// project manager or administrator bypasses the per-case copy and move checks, and the copy
	/// result then drives cut, drag, delete, export and report flags alike.
	/// </summary>
	private void AddCase(List<TestLibraryTreeItemViewModel> result, TestCase testCase, string? parentId, bool includeAdditionalColumns, bool includeCaseVariants, int siblingIndex, int siblingCount, CaseFacts facts, bool canPasteIntoParent, ref bool? caseHasPromotedAttributes)
	{
		if (!facts.CanViewCase(testCase))
		{
			return;
		}
		string text = CreateCaseId(testCase.ID);
		IReviewable testCaseReviewable = testCase;
		TestLibraryTreeAdditionalColumnValues testLibraryTreeAdditionalColumnValues = this.CreateAdditionalColumns(testCase, includeAdditionalColumns);
		// Either returns the cached value or computes it, stores it through the ref parameter and
		// uses it.
		bool value = caseHasPromotedAttributes ?? (caseHasPromotedAttributes = HasPromotedAttributes(testCase)).Value;
		bool flag = facts.CanWriteAllCases || this._caseActionsController.CanCopyTestCase(testCase);
		// The same permission is passed as both up and down; the position then decides which
		// direction survives.
		bool flag2 = facts.CanMoveAllCases || this._caseActionsController.CanMoveItemDown(testCase);
		bool flag3 = this.CanRefreshBugTrackerStatus(testCase, facts.BugTrackerUsable);
		// Zero when the case has no rows in the variant table, because GetValueOrDefault returns
		// the int default.
		int num = facts.VariantCounts.GetValueOrDefault(testCase.ID);
		MoveCapabilities moveCapabilities = CreateMoveCapabilities(siblingIndex, siblingCount, flag2, flag2);
		result.Add(new TestLibraryTreeItemViewModel
		{
			Id = text,
			ItemId = testCase.ID,
			ItemKind = "case",
			ItemTableName = testCase.TableName ?? string.Empty,
			ParentId = parentId,
			Title = (testCase.TitleIntelligent ?? string.Empty),
			TypeCaption = (testCase.IsQuick ? GetQuickCaseCaption() : GetCaseCaption()),
			IconCssClass = (testCase.IsQuick ? "bi-list-check" : "bi-file-text"),
			VariantCountCaption = (facts.HasVariants ? num.ToString(CultureInfo.CurrentUICulture) : string.Empty),
			ReviewState = (facts.ReviewEnabled ? testCaseReviewable.UserReadableReviewItemEditState : string.Empty),
			LastTest = testLibraryTreeAdditionalColumnValues.LastTest,
			LastTester = testLibraryTreeAdditionalColumnValues.LastTester,
			UsedInTestRun = testLibraryTreeAdditionalColumnValues.UsedInTestRun,
			TestRunSuccess = testLibraryTreeAdditionalColumnValues.TestRunSuccess,
			LastTestRun = testLibraryTreeAdditionalColumnValues.LastTestRun,
			HasDynamicAttributes = value,
			IsQuickTestCase = testCase.IsQuick,
			HasPrimaryVariantContent = (!testCase.IsQuick && num > 0),
			HasTestPlanReferences = facts.ReferencedCases.Contains(testCase.ID),
			CanDeleteTestPlanReferencedItems = facts.CanDeleteReferencedCases,
			CanEdit = this._caseActionsController.CanEditTestCase(testCase),
			CanCopy = flag,
			CanDuplicate = (flag && canPasteIntoParent),
			CanCut = flag,
			CanDrag = flag,
			CanDelete = flag,
			CanExport = flag,
			CanCreateCoverageReport = flag,
			CanCreateReviewReport = (facts.ReviewEnabled && flag),
			CanCreateDependencyReport = (facts.DependenciesEnabled && flag),
			CanCreateBugTrackerReport = (facts.BugTrackerUsable && flag),
			CanCreateRequirementLinkReport = (facts.RequirementsEnabled && flag),
			CanCreateAttachmentReport = flag,
			CanRefreshBugTrackerStatus = flag3,
			CanSyncBugTrackerTestCases = (flag3 && flag),
			CanShowLinkedItems = flag,
			CanLinkRequirementChapter = (facts.RequirementsEnabled && flag),
			CanMove = moveCapabilities.CanMove,
			CanMoveUp = moveCapabilities.CanMoveUp,
			CanMoveDown = moveCapabilities.CanMoveDown,
			CanMoveFirst = moveCapabilities.CanMoveFirst,
			CanMoveLast = moveCapabilities.CanMoveLast
		});
		if (!this.ShouldAddCaseVariants(includeCaseVariants, num))
		{
			return;
		}
		// Variants are ordered by their own comparison, and the loop index is passed as the
		// running index used to build the variant's display name.
		List<TestCaseVariant> list = testCase.Variants.OrderBy((TestCaseVariant x) => x).ToList();
		for (int i = 0; i < list.Count; i++)
		{
			this.AddCaseVariant(result, testCase, list[i], text, i, facts);
		}
	}

	private void AddCaseVariant(List<TestLibraryTreeItemViewModel> result, TestCase testCase, TestCaseVariant variant, string? parentId, int runningIndex, CaseFacts facts)
	{
		// A fresh variant controller is made for each variant row with the helper's project and
		// user.
		TestCaseVariantUserActionsController testCaseVariantUserActionsController = new TestCaseVariantUserActionsController(this._project, this._user);
		// Membership comes from the bulk lookup of variants used in runnable test cases.
		bool flag = facts.ReferencedVariants.Contains(variant.ID);
		result.Add(new TestLibraryTreeItemViewModel
		{
			Id = CreateCaseVariantId(variant.ID),
			ItemId = variant.ID,
			ParentItemId = testCase.ID,
			ItemKind = "case-variant",
			ItemTableName = (variant.TableName ?? string.Empty),
			ParentId = parentId,
			Title = this._project.Settings.GetTestCaseVariantName(variant, ProjectSettings.TestVariantNameGetMode.Default, runningIndex),
			TypeCaption = GetCaseVariantCaption(),
			IconCssClass = "bi-layers",
			HasDynamicAttributes = HasPromotedAttributes(variant),
			HasTestPlanReferences = flag,
			CanDeleteTestPlanReferencedItems = this._project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences,
			CanEdit = testCaseVariantUserActionsController.CanEditTestCaseVariant(variant),
			CanDelete = this.CanWrite(testCase),
			CanCreateCoverageReport = this._caseActionsController.CanExportTestCasesToExcel(testCase)
		});
	}

	/// <summary>
	/// Every column defaults to an empty string, so returning a bare instance blanks all extra
	/// columns when they are disabled.
	/// </summary>
	private sealed class TestLibraryTreeAdditionalColumnValues
	{
		public string LastTest { get; init; } = string.Empty;

		public string LastTester { get; init; } = string.Empty;

		public string UsedInTestRun { get; init; } = string.Empty;

		public string TestRunSuccess { get; init; } = string.Empty;

		public string LastTestRun { get; init; } = string.Empty;
	}

	/// <summary>
	/// Snapshot of per-tree data, computed once so that each case can be handled with lookups
	/// instead of queries or repeated settings reads.
	/// </summary>
	private sealed class CaseFacts
	{
		/// <summary>
		/// The visibility check captured from the case tree controller at construction.
		/// </summary>
		public Func<TestCase, bool> CanViewCase { get; }

		public bool BugTrackerUsable { get; }

		/// <summary>
		/// Holds the project manager or administrator role result, which lets AddCase skip the
		/// per-case copy check.
		/// </summary>
		public bool CanWriteAllCases { get; }

		/// <summary>
		/// Same role test as CanWriteAllCases, used to skip the per-case move check.
		/// </summary>
		public bool CanMoveAllCases { get; }

		public bool HasVariants { get; }

		public bool ReviewEnabled { get; }

		public bool RequirementsEnabled { get; }

		public bool DependenciesEnabled { get; }

		public bool CanDeleteReferencedCases { get; }

		/// <summary>
		/// Maps a test case ID to its number of variants; cases with no variants are absent.
		/// </summary>
		public Dictionary<int, int> VariantCounts { get; } = new Dictionary<int, int>();

		public HashSet<int> ReferencedCases { get; } = new HashSet<int>();

		public HashSet<int> ReferencedVariants { get; } = new HashSet<int>();

		public CaseFacts(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, Func<TestCase, bool> canViewCase, bool bugTrackerUsable)
		{
			ProjectSettings settings = project.Settings;
			this.CanViewCase = canViewCase;
			this.BugTrackerUsable = bugTrackerUsable;
			this.CanWriteAllCases = UserManager.UserHasRole(user, UserRole.ProjectManager, UserRole.Administrator);
			this.CanMoveAllCases = UserManager.UserHasRole(user, UserRole.ProjectManager, UserRole.Administrator);
			this.HasVariants = settings.UseTestVariants;
			this.ReviewEnabled = settings.ReviewSettings.EnableReview;
			this.RequirementsEnabled = settings.RequirementsEnabled;
			this.DependenciesEnabled = settings.EnableTestCaseDependencies;
			this.CanDeleteReferencedCases = settings.CanDeletePoolElementsThatHaveTestPlanReferences;

			// GROUP BY gives one row per case ID, so the Add calls below never meet a duplicate
			// key. Rows with a null case ID are filtered out so Convert.ToInt32 never sees DBNull.
			DataTable variantCountTable = project.DataQuerier.ExecuteTable("SELECT [TestCaseID], COUNT(*) FROM [TestCaseVariants]\r\n\t\t\t\t  WHERE [TestCaseID] IS NOT NULL GROUP BY [TestCaseID]");
			foreach (DataRow row in variantCountTable.Rows)
			{
				this.VariantCounts.Add(Convert.ToInt32(row[0]), Convert.ToInt32(row[1]));
			}

			// Cases directly referenced by runnable test cases; DISTINCT plus a HashSet keep each
			// ID once.
			DataTable referencedCaseTable = project.DataQuerier.ExecuteTable("SELECT DISTINCT [TestCaseID] FROM [RunnableTestCases] WHERE [TestCaseID] IS NOT NULL");
			foreach (DataRow row in referencedCaseTable.Rows)
			{
				this.ReferencedCases.Add(Convert.ToInt32(row[0]));
			}

			// Each referenced variant also marks its owning case as referenced, so a case counts
			// as used when only one of its variants is in a plan.
			DataTable referencedVariantTable = project.DataQuerier.ExecuteTable("SELECT DISTINCT r.[TestCaseVariantID], v.[TestCaseID]\r\n\t\t\t\t  FROM [RunnableTestCaseVariants] r INNER JOIN [TestCaseVariants] v ON v.[ID]=r.[TestCaseVariantID]");
			foreach (DataRow row in referencedVariantTable.Rows)
			{
				this.ReferencedVariants.Add(Convert.ToInt32(row[0]));
				// Skips the case ID when the joined variant row has none, since converting DBNull
				// would fail.
				if (!row.IsNull(1))
				{
					this.ReferencedCases.Add(Convert.ToInt32(row[1]));
				}
			}
		}
	}

	/// <summary>
	/// A default instance has every flag false, which is what the early exits in
	/// CreateMoveCapabilities return.
	/// </summary>
	private sealed class MoveCapabilities
	{
		public bool CanMove { get; init; }

		public bool CanMoveUp { get; init; }

		public bool CanMoveDown { get; init; }

		public bool CanMoveFirst { get; init; }

		public bool CanMoveLast { get; init; }
	}
}
