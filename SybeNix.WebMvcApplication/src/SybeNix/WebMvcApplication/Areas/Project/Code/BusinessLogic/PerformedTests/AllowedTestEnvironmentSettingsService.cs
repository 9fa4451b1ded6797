/*
 * Reads and changes which predefined test environments a test folder or test plan allows. Resolve
 * turns a kind string and ID into the item. CanUpdate requires the project feature, an active user
 * and both view and edit rights. CreateContext takes a snapshot of the item's mode, names and
 * inherit or reset options. Apply runs those checks in a fixed order, validates requested names
 * with ValidateSelectedNames and writes only on a real change. It can also revert every descendant
 * that has a setting of its own, and returns a context rebuilt after the writes.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Which test environments a test folder or test plan allows for its runs. Without a setting of
/// its own an item inherits from its folder; the project root allows every environment.
/// </summary>
public sealed class AllowedTestEnvironmentSettingsService
{
	/// <summary>
	/// These are the only kind strings Resolve accepts and CreateContext reports back; any other
	/// kind resolves to null.
	/// </summary>
	public const string ContainerKind = "test-container";
	public const string PlanKind = "test-plan";

	/// <summary>
	/// Keys in the item's dynamic settings; a non-empty value under either key makes
	/// HasExplicitSettings true.
	/// </summary>
	private const string AllowAllKey = "AllowAllEnvironments";
	private const string NamesKey = "AllowedEnvironmentNames";

	/// <summary>
	/// The settings only matter when the project lets environments be disabled.
	/// </summary>
	public bool IsAvailable(Project project) => project.Settings.AllowDisablingTestEnvironments;

	/// <summary>
	/// Looks up a folder or plan by kind and ID; an unknown kind and an object that IsNullOrEmpty
	/// rejects both give null, so callers need one null check.
	/// </summary>
	public DBObjectBase? Resolve(Project project, string? kind, int id)
	{
		DBObjectBase? item = kind switch
		{
			ContainerKind => project.TestContainerManager.GetTestContainerByID(id),
			PlanKind => project.TestPlanManager.GetTestPlanByID(id),
			_ => null
		};
		return DBObjectBase.IsNullOrEmpty(item) ? null : item;
	}

	/// <summary>
	/// True only when the feature is on, the user is non-null and active, and the user can both
	/// view and edit the folder or plan; a null item or any other type gives false.
	/// </summary>
	public bool CanUpdate(Project project, User user, DBObjectBase? item)
	{
		if (!IsAvailable(project) || user is not { IsActive: true })
			return false;
		// View is checked before edit, so the edit controller is never asked about an item the
		// user cannot see.
		return item switch
		{
			TestContainer container => new TestContainerTreeController(project, user).CanViewTestContainer(container)
				&& new TestContainerUserActionsController(project, user).CanEditTestContainer(container),
			TestPlan plan => new TestPlanTreeController(project, user).CanViewTestPlan(plan)
				&& new TestPlanUserActionsController(project, user).CanEditTestPlan(plan),
			_ => false
		};
	}

	/// <summary>
	/// Null when the user may not change the item.
	/// </summary>
	public AllowedTestEnvironmentSettingsContext? CreateContext(Project project, User user, DBObjectBase? item) =>
		CanUpdate(project, user, item) ? CreateContext(project, item) : null;

	/// <summary>
	/// Builds the context without any permission check, which is why Apply calls it only after
	/// CanUpdate; it gives null unless the item is a folder or plan implementing
	/// IAllowedEnvironmentsProvider.
	/// </summary>
	public AllowedTestEnvironmentSettingsContext? CreateContext(Project project, DBObjectBase? item)
	{
		if (DBObjectBase.IsNullOrEmpty(item) || item is not IAllowedEnvironmentsProvider provider)
			return null;
		var container = item as TestContainer;
		var plan = item as TestPlan;
		if (container == null && plan == null)
			return null;
		// Stored settings decide first: with no value of its own the item reads as Inherit,
		// whatever AllowAll reports; otherwise AllowAll chooses between All and Selected.
		var mode = !HasExplicitSettings(item!)
			? AllowedTestEnvironmentMode.Inherit
			: provider.AllowAll ? AllowedTestEnvironmentMode.All : AllowedTestEnvironmentMode.Selected;
		// Inheriting is offered only when a parent exists (a parent folder, or a plan's test
		// container), resetting only for folders; the last argument counts descendants with their
		// own setting, zero for plans.
		return new AllowedTestEnvironmentSettingsContext(
			item!.ID,
			container != null ? ContainerKind : PlanKind,
			container?.Title ?? plan!.Title ?? string.Empty,
			container?.FullVisualPath ?? plan!.FullVisualPath ?? string.Empty,
			mode,
			container != null ? !DBObjectBase.IsNullOrEmpty(container.Parent) : !DBObjectBase.IsNullOrEmpty(plan!.TestContainer),
			container != null,
			EnvironmentNames(project),
			provider.AllowedEnvironmentNames ?? [],
			container == null ? 0 : ExplicitDescendants(container).Count);
	}

	/// <summary>
	/// True when the item stores a setting of its own instead of inheriting one.
	/// </summary>
	public static bool HasExplicitSettings(DBObjectBase item) =>
		item is IDynamicSettingsProvider settings
		&& (!string.IsNullOrEmpty(Convert.ToString(settings.DynamicSettings[AllowAllKey]))
			|| !string.IsNullOrEmpty(settings.DynamicSettings[NamesKey] as string));

	/// <summary>
	/// Trims the requested names and drops blank ones and repeats (ignoring case); each must name
	/// one of the environments, and normalized then holds their own spelling.
	/// </summary>
	public static AllowedTestEnvironmentSettingsCode ValidateSelectedNames(
		IReadOnlyList<string> environmentNames,
		IEnumerable<string> requested,
		bool requireSelection,
		out string[] normalized)
	{
		// Assigned first, so every failure return leaves normalized empty rather than partly
		// filled.
		normalized = [];
		var result = new List<string>();
		// A null request counts as no names; null or whitespace-only entries trim to empty and are
		// skipped.
		foreach (var name in (requested ?? []).Select(name => name?.Trim()).Where(name => !string.IsNullOrEmpty(name)))
		{
			// For example, with environments "Windows" and "Linux", the request [" linux ",
			// "LINUX", ""] normalizes to ["Linux"], while any name matching no environment stops
			// at once with UnknownEnvironment.
			var known = environmentNames.FirstOrDefault(environment => string.Equals(environment, name, StringComparison.OrdinalIgnoreCase));
			if (known == null)
				return AllowedTestEnvironmentSettingsCode.UnknownEnvironment;
			if (!result.Contains(known, StringComparer.OrdinalIgnoreCase))
				result.Add(known);
		}
		// A request of only blank names counts as empty here, so it fails when a selection is
		// required.
		if (requireSelection && result.Count == 0)
			return AllowedTestEnvironmentSettingsCode.SelectionRequired;
		normalized = result.ToArray();
		return AllowedTestEnvironmentSettingsCode.Succeeded;
	}

	/// <summary>
	/// Stores the mode (and in Selected mode the names) on the item; with resetDescendants every
	/// folder and plan below that has a setting of its own inherits again.
	/// </summary>
	public AllowedTestEnvironmentSettingsResult Apply(
		Project project,
		User user,
		DBObjectBase item,
		AllowedTestEnvironmentMode mode,
		IEnumerable<string> names,
		bool resetDescendants,
		bool requireSelection)
	{
		// The first failing check decides the code: feature, target, permission, then parent,
		// reset support and names.
		if (!IsAvailable(project))
			return AllowedTestEnvironmentSettingsResult.Failure(AllowedTestEnvironmentSettingsCode.FeatureDisabled);
		if (DBObjectBase.IsNullOrEmpty(item))
			return AllowedTestEnvironmentSettingsResult.Failure(AllowedTestEnvironmentSettingsCode.TargetNotFound);
		if (!CanUpdate(project, user, item))
			return AllowedTestEnvironmentSettingsResult.Failure(AllowedTestEnvironmentSettingsCode.Denied);
		// The context taken before any write supplies the current mode, the valid environment
		// names and the inherit and reset options checked next.
		var before = CreateContext(project, item)!;
		if (mode == AllowedTestEnvironmentMode.Inherit && !before.CanInherit)
			return AllowedTestEnvironmentSettingsResult.Failure(AllowedTestEnvironmentSettingsCode.ParentRequired);
		if (resetDescendants && !before.CanResetDescendants)
			return AllowedTestEnvironmentSettingsResult.Failure(AllowedTestEnvironmentSettingsCode.ResetNotSupported);
		// Stays empty for Inherit and All, so names passed with those modes are ignored.
		string[] selected = [];
		if (mode == AllowedTestEnvironmentMode.Selected)
		{
			var code = ValidateSelectedNames(before.EnvironmentNames, names, requireSelection, out selected);
			if (code != AllowedTestEnvironmentSettingsCode.Succeeded)
				return AllowedTestEnvironmentSettingsResult.Failure(code);
		}

		var provider = (IAllowedEnvironmentsProvider)item;
		// A change means a different mode, or in Selected mode a different set of names ignoring
		// case and order; stored [Linux] against selected [linux] counts as no change, and nothing
		// is written.
		bool changed = before.Mode != mode
			|| mode == AllowedTestEnvironmentMode.Selected
				&& !new HashSet<string>(before.AllowedEnvironmentNames, StringComparer.OrdinalIgnoreCase).SetEquals(selected);
		if (changed)
		{
			switch (mode)
			{
				case AllowedTestEnvironmentMode.Inherit:
					provider.RevertAllowedEnvironmentSettingsToParent();
					break;
				case AllowedTestEnvironmentMode.All:
					// The name list is cleared before AllowAll is set, so All mode keeps no
					// leftover selection.
					provider.AllowedEnvironmentNames = null!;
					provider.AllowAll = true;
					break;
				default:
					provider.AllowedEnvironmentNames = selected;
					provider.AllowAll = false;
					break;
			}
		}

		int resetCount = 0;
		// Descendants are reverted even when the item itself did not change; a plan never gets
		// here, because reset support was refused for plans above.
		if (resetDescendants && item is TestContainer container)
		{
			foreach (var descendant in ExplicitDescendants(container))
			{
				((IAllowedEnvironmentsProvider)descendant).RevertAllowedEnvironmentSettingsToParent();
				resetCount++;
			}
		}
		// The context is rebuilt after the writes; the changed flag is true when the item or at
		// least one descendant was written.
		return AllowedTestEnvironmentSettingsResult.Success(CreateContext(project, item)!, changed || resetCount > 0, resetCount);
	}

	/// <summary>
	/// Trims the project's predefined environment names, drops blank ones and removes repeats
	/// ignoring case, keeping the first spelling; only these names pass validation.
	/// </summary>
	private static IReadOnlyList<string> EnvironmentNames(Project project) =>
		project.TestEnvironmentManager.GetAllPredefinedEnvironments()
			.Select(environment => environment.Name?.Trim())
			.Where(name => !string.IsNullOrEmpty(name))
			.Distinct(StringComparer.OrdinalIgnoreCase)
			.ToArray()!;

	/// <summary>
	/// Folders at any depth come first, then plans, and only those with settings of their own are
	/// kept.
	/// </summary>
	private static List<DBObjectBase> ExplicitDescendants(TestContainer container) =>
		container.ChildTestContainersDeepFlat.Cast<DBObjectBase>()
			.Concat(container.ChildTestPlansDeepFlat)
			.Where(HasExplicitSettings)
			.ToList();
}
