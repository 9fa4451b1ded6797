/*
 * Builds the lists of items that the AI chat can act on for test environment and test planning
 * capabilities, and decides whether a user may use those capabilities at all. Target builders walk
 * the project's flattened test containers and plans and keep only items the matching action
 * service permits for the user. They then filter by a case-insensitive query on title or path and
 * wrap the results as ActionTarget records tagged with a kind constant. Permission probes
 * short-circuit on the first allowed action, so they return as soon as any action is usable.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
	public sealed partial class ProjectAiChatController : ProjectMvcBaseController
	{
		/// <summary>
		/// Containers and plans are merged into one DBObjectBase sequence so that one permission
		/// filter and one switch serve both; the throwing arm is only reachable if a type other
		/// than these two is fed in. Sorting by path before Take keeps the first 51 items by path,
		/// one past a 50-item page, so a caller can tell that more matches exist.
		/// </summary>
		private static ActionTarget[] AllowedEnvironmentTargets(global::SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, string query)
		{
			// If the service reports the feature unavailable for this project, no targets are
			// listed, whatever the user's rights.
			if (!AllowedEnvironmentActionService.IsAvailable(project))
				return System.Array.Empty<ActionTarget>();

			return project.TestContainerManager.GetAllTestContainersDeepFlat().Cast<DBObjectBase>()
				.Concat(project.TestPlanManager.GetAllTestPlansDeepFlat())
				.Where(item => AllowedEnvironmentActionService.CanUpdate(project, user, item))
				.Select(item => item switch
				{
					TestContainer container => new ActionTarget(container.ID, container.Title ?? string.Empty, container.FullVisualPath, TestContainerTargetKind),
					TestPlan plan => new ActionTarget(plan.ID, plan.Title ?? string.Empty, plan.FullVisualPath, TestPlanTargetKind),
					_ => throw new System.InvalidOperationException("Unsupported allowed-environment target type.")
				})
				.Where(item => MatchesEnvironmentQuery(item.Title, item.Path, query))
				.OrderBy(item => item.Path, System.StringComparer.CurrentCultureIgnoreCase)
				.Take(51)
				.ToArray();
		}

		/// <summary>
		/// An unrecognised capability id yields false rather than throwing, so unknown capabilities
		/// are denied.
		/// </summary>
		private static bool CanUsePredefinedEnvironment(global::SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, PredefinedTestEnvironment item, string capabilityId)
		{
			return capabilityId switch
			{
				"project.predefined-test-environment.update" => PredefinedEnvironmentActionService.CanUpdate(project, user, item),
				"project.predefined-test-environment.reorder" => PredefinedEnvironmentActionService.CanReorder(project, user, item),
				"project.predefined-test-environment.delete" => PredefinedEnvironmentActionService.CanDelete(project, user, item),
				_ => false
			};
		}

		/// <summary>
		/// A null name or path counts as no match through the ?. and == true pattern. For example,
		/// with a null name, path "Root/Env A" and query "env a", the item still matches on the
		/// path.
		/// </summary>
		private static bool MatchesEnvironmentQuery(string name, string path, string query)
		{
			if (string.IsNullOrWhiteSpace(query))
				return true;

			return name?.Contains(query, System.StringComparison.CurrentCultureIgnoreCase) == true ||
				path?.Contains(query, System.StringComparison.CurrentCultureIgnoreCase) == true;
		}
		private static ActionTarget ToPredefinedEnvironmentTarget(PredefinedTestEnvironment item, System.Collections.Generic.IReadOnlyList<PredefinedTestEnvironment> ordered)
		{
			// First throws if no entry in ordered has the item's ID, so callers must pass a list
			// that contains the item.
			var position = ordered.Select((candidate, index) => new { candidate, index })
				.First(pair => pair.candidate.ID == item.ID)
				.index;
			var availableActions = new System.Collections.Generic.List<string>();
			// Position decides which reorder moves are offered. In a list of three, index 0 gets
			// down and last, index 1 gets all four, and index 2 gets first and up; a lone item
			// gets none.
			if (position > 0)
			{
				availableActions.Add("first");
				availableActions.Add("up");
			}
			if (position < ordered.Count - 1)
			{
				availableActions.Add("down");
				availableActions.Add("last");
			}
			// The name is used for both title and path, so query matching and display both work
			// from the name.
			return new ActionTarget(item.ID, item.Name ?? string.Empty, item.Name ?? string.Empty, PredefinedTestEnvironmentTargetKind, availableActions);
		}

		private static ActionTarget ToTestEnvironmentTarget(TestEnvironment item)
		{
			// Path falls back to the name, then to an empty string, so later matching and sorting
			// never receive null.
			return new ActionTarget(item.ID, item.Name ?? string.Empty, item.FullVisualPath ?? item.Name ?? string.Empty, TestEnvironmentTargetKind);
		}

		/// <summary>
		/// In destination mode the targets and the root check concern where the item identified by
		/// sourceId may go. Otherwise the root check asks whether creation is allowed with no
		/// parent (null).
		/// </summary>
		private IActionResult TestPlanningStructureActionTargets(global::SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, string capabilityId, string query, bool destination, int? sourceId)
		{
			var targets = destination
				? FindTestPlanningDestinationTargets(project, user, capabilityId, query, sourceId)
				: FindTestPlanningStructureTargets(project, user, capabilityId, query);
			var canUse = destination
				? CanUseTestPlanningDestinationRoot(project, user, capabilityId, sourceId)
				: capabilityId switch
				{
					"project.test-container.create" => TestPlanningActionService.CanCreateContainer(project, user, null),
					"project.test-plan.create" => TestPlanningActionService.CanCreatePlan(project, user, null),
					_ => false
				};
			// truncated is true when more than 50 targets came back, and only the first 50 are
			// serialised.
			return Ok(new { canCreateForSelectedContext = canUse, truncated = targets.Length > 50, targets = targets.Take(50).Select(item => new { id = item.Id, title = item.Title, path = item.Path, kind = item.Kind }) });
		}
		/// <summary>
		/// The root-level create checks run first; the full scans over every container and plan
		/// only run when both fail, and Any stops at the first item that permits something.
		/// </summary>
		private static bool CanUseAnyTestPlanningStructureAction(global::SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
		{
			if (TestPlanningActionService.CanCreateContainer(project, user, null) || TestPlanningActionService.CanCreatePlan(project, user, null))
				return true;
			return project.TestContainerManager.GetAllTestContainersDeepFlat().Any(item => CanUseAnyTestPlanningContainerAction(project, user, item)) ||
				project.TestPlanManager.GetAllTestPlansDeepFlat().Any(item => CanUseAnyTestPlanningPlanAction(project, user, item));
		}

		private static bool CanUseAnyTestPlanningContainerAction(global::SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, TestContainer item)
		{
			// Copy and move are checked with the item's own parent as the destination.
			if (TestPlanningActionService.CanCreateContainer(project, user, item) || TestPlanningActionService.CanCreatePlan(project, user, item) || TestPlanningActionService.CanUpdate(project, user, item) || TestPlanningActionService.CanCopy(project, user, item, item.Parent) || TestPlanningActionService.CanMove(project, user, item, item.Parent) || TestPlanningActionService.CanReorder(project, user, item) || TestPlanningActionService.CanDelete(project, user, item))
				return true;
			// Archiving only counts when at least one archive target exists.
			return (TestPlanningActionService.CanArchive(project, user, item) && TestPlanningActionService.GetArchiveTargets(project, user, item).Count > 0) || CanRestoreContainerSomewhere(project, user, item);
		}

		private static bool CanUseAnyTestPlanningPlanAction(global::SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, TestPlan item)
		{
			if (TestPlanningActionService.CanUpdate(project, user, item) || TestPlanningActionService.CanCopy(project, user, item, item.TestContainer) || TestPlanningActionService.CanMove(project, user, item, item.TestContainer) || TestPlanningActionService.CanReorder(project, user, item) || TestPlanningActionService.CanDelete(project, user, item))
				return true;
			return (TestPlanningActionService.CanArchive(project, user, item) && TestPlanningActionService.GetArchiveTargets(project, user, null).Count > 0) || CanRestorePlanSomewhere(project, user, item);
		}
	}
}
