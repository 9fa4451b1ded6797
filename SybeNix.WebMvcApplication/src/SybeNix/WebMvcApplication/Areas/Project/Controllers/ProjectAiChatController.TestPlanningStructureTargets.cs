/*
 * Works out which test containers and test plans an AI chat capability may act on for a user, and
 * where such an item may go. FindTestPlanningStructureTargets lists source items for a capability
 * id. FindTestPlanningDestinationTargets takes the chosen source id and lists containers it may be
 * copied, moved, archived or restored into. CanUseTestPlanningDestinationRoot says whether the
 * root, passed as a null container, is also allowed. Every permission decision comes from
 * TestPlanningActionService, and both finders share the same query filter, path ordering and
 * 51-item cap.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.Http;
using IOPath = System.IO.Path;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class ProjectAiChatController : ProjectMvcBaseController
{
	/// <summary>
	/// Picks the source items for a capability: containers for container capabilities and for plan
	/// creation, and plans for the other plan capabilities. Each item is kept only if the user may
	/// apply that capability to it. Any capability id not listed gives an empty array.
	/// </summary>
	private static ActionTarget[] FindTestPlanningStructureTargets(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
		User user,
		string capabilityId,
		string query)
	{
		// Copy and move sources are checked with the item's own current parent or container as the
		// destination. Container archive passes the item to GetArchiveTargets. Plan archive passes
		// null, so the same target list is used for every plan.
		IEnumerable<ActionTarget> targets = capabilityId switch
		{
			"project.test-container.create" => project.TestContainerManager.GetAllTestContainersDeepFlat()
				.Where(item => TestPlanningActionService.CanCreateContainer(project, user, item))
				.Select(ToTestPlanningTarget),
			"project.test-container.update" => project.TestContainerManager.GetAllTestContainersDeepFlat()
				.Where(item => TestPlanningActionService.CanUpdate(project, user, item))
				.Select(ToTestPlanningTarget),
			"project.test-container.copy" or "project.test-container.move" => project.TestContainerManager.GetAllTestContainersDeepFlat()
				.Where(item => capabilityId == "project.test-container.copy"
					? TestPlanningActionService.CanCopy(project, user, item, item.Parent)
					: TestPlanningActionService.CanMove(project, user, item, item.Parent))
				.Select(ToTestPlanningTarget),
			"project.test-container.reorder" => project.TestContainerManager.GetAllTestContainersDeepFlat()
				.Where(item => TestPlanningActionService.CanReorder(project, user, item))
				.Select(ToTestPlanningTarget),
			"project.test-container.delete" => project.TestContainerManager.GetAllTestContainersDeepFlat()
				.Where(item => TestPlanningActionService.CanDelete(project, user, item))
				.Select(ToTestPlanningTarget),
			"project.test-container.archive" => project.TestContainerManager.GetAllTestContainersDeepFlat()
				.Where(item => TestPlanningActionService.CanArchive(project, user, item) && TestPlanningActionService.GetArchiveTargets(project, user, item).Count > 0)
				.Select(ToTestPlanningTarget),
			"project.test-container.restore" => project.TestContainerManager.GetAllTestContainersDeepFlat()
				.Where(item => CanRestoreContainerSomewhere(project, user, item))
				.Select(ToTestPlanningTarget),
			"project.test-plan.create" => project.TestContainerManager.GetAllTestContainersDeepFlat()
				.Where(item => TestPlanningActionService.CanCreatePlan(project, user, item))
				.Select(ToTestPlanningTarget),
			"project.test-plan.update" => project.TestPlanManager.GetAllTestPlansDeepFlat()
				.Where(item => TestPlanningActionService.CanUpdate(project, user, item))
				.Select(ToTestPlanningTarget),
			"project.test-plan.copy" or "project.test-plan.move" => project.TestPlanManager.GetAllTestPlansDeepFlat()
				.Where(item => capabilityId == "project.test-plan.copy"
					? TestPlanningActionService.CanCopy(project, user, item, item.TestContainer)
					: TestPlanningActionService.CanMove(project, user, item, item.TestContainer))
				.Select(ToTestPlanningTarget),
			"project.test-plan.reorder" => project.TestPlanManager.GetAllTestPlansDeepFlat()
				.Where(item => TestPlanningActionService.CanReorder(project, user, item))
				.Select(ToTestPlanningTarget),
			"project.test-plan.delete" => project.TestPlanManager.GetAllTestPlansDeepFlat()
				.Where(item => TestPlanningActionService.CanDelete(project, user, item))
				.Select(ToTestPlanningTarget),
			"project.test-plan.archive" => project.TestPlanManager.GetAllTestPlansDeepFlat()
				.Where(item => TestPlanningActionService.CanArchive(project, user, item) && TestPlanningActionService.GetArchiveTargets(project, user, null).Count > 0)
				.Select(ToTestPlanningTarget),
			"project.test-plan.restore" => project.TestPlanManager.GetAllTestPlansDeepFlat()
				.Where(item => CanRestorePlanSomewhere(project, user, item))
				.Select(ToTestPlanningTarget),
			_ => Array.Empty<ActionTarget>()
		};

		// A null or whitespace query keeps every target; otherwise a target stays if its title or
		// path contains the query, ignoring case under the current culture. For example, the query
		// "login" matches the path "Regression/Login". Results are sorted by path, and at most 51
		// are returned.
		return targets
			.Where(item => string.IsNullOrWhiteSpace(query)
				|| item.Title.Contains(query, StringComparison.CurrentCultureIgnoreCase)
				|| item.Path.Contains(query, StringComparison.CurrentCultureIgnoreCase))
			.OrderBy(item => item.Path, StringComparer.CurrentCultureIgnoreCase)
			.Take(51)
			.ToArray();
	}

	/// <summary>
	/// Lists the destination containers for one chosen source item, so it is called after a source
	/// has been picked from FindTestPlanningStructureTargets.
	/// </summary>
	private static ActionTarget[] FindTestPlanningDestinationTargets(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
		User user,
		string capabilityId,
		string query,
		int? sourceId)
	{
		// Without a source id there is nothing to place, so no destinations are offered.
		if (!sourceId.HasValue)
		{
			return Array.Empty<ActionTarget>();
		}

		// The capability prefix decides whether the id is looked up as a container or as a plan.
		// An id is therefore never resolved against both managers here.
		var sourceContainer = capabilityId.StartsWith("project.test-container.", StringComparison.Ordinal)
			? project.TestContainerManager.GetTestContainerByID(sourceId.Value)
			: null;
		var sourcePlan = capabilityId.StartsWith("project.test-plan.", StringComparison.Ordinal)
			? project.TestPlanManager.GetTestPlanByID(sourceId.Value)
			: null;
		// An unknown id, or a prefix that matches neither kind, stops here. The null-forgiving
		// uses below depend on this check, because each switch arm only runs for the prefix whose
		// source was resolved.
		if (sourceContainer == null && sourcePlan == null)
		{
			return Array.Empty<ActionTarget>();
		}

		// Move drops the source's current parent, using Same, so the place it already sits is not
		// offered; copy keeps it. Archive arms return GetArchiveTargets directly, without the
		// per-target filter. Plan archive again passes null.
		IEnumerable<TestContainer> containers = capabilityId switch
		{
			"project.test-container.copy" => project.TestContainerManager.GetAllTestContainersDeepFlat()
				.Where(target => TestPlanningActionService.CanCopy(project, user, sourceContainer!, target)),
			"project.test-container.move" => project.TestContainerManager.GetAllTestContainersDeepFlat()
				.Where(target => !SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests.TestPlanningStructureService.Same(sourceContainer!.Parent, target)
					&& TestPlanningActionService.CanMove(project, user, sourceContainer!, target)),
			"project.test-container.archive" => TestPlanningActionService.GetArchiveTargets(project, user, sourceContainer!),
			"project.test-container.restore" => project.TestContainerManager.GetAllTestContainersDeepFlat()
				.Where(target => TestPlanningActionService.CanRestore(project, user, sourceContainer!, target)),
			"project.test-plan.copy" => project.TestContainerManager.GetAllTestContainersDeepFlat()
				.Where(target => TestPlanningActionService.CanCopy(project, user, sourcePlan!, target)),
			"project.test-plan.move" => project.TestContainerManager.GetAllTestContainersDeepFlat()
				.Where(target => !SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests.TestPlanningStructureService.Same(sourcePlan!.TestContainer, target)
					&& TestPlanningActionService.CanMove(project, user, sourcePlan!, target)),
			"project.test-plan.archive" => TestPlanningActionService.GetArchiveTargets(project, user, null),
			"project.test-plan.restore" => project.TestContainerManager.GetAllTestContainersDeepFlat()
				.Where(target => TestPlanningActionService.CanRestore(project, user, sourcePlan!, target)),
			_ => Array.Empty<TestContainer>()
		};

		// Containers are mapped to targets first, so the query matches the mapped title and path,
		// with the same ordering and 51-item cap as the source finder.
		return containers
			.Select(ToTestPlanningTarget)
			.Where(item => string.IsNullOrWhiteSpace(query)
				|| item.Title.Contains(query, StringComparison.CurrentCultureIgnoreCase)
				|| item.Path.Contains(query, StringComparison.CurrentCultureIgnoreCase))
			.OrderBy(item => item.Path, StringComparer.CurrentCultureIgnoreCase)
			.Take(51)
			.ToArray();
	}

	/// <summary>
	/// Says whether the root, represented by a null destination, is valid for copy, move or restore
	/// of the source. Other capabilities and a missing id give false.
	/// </summary>
	private static bool CanUseTestPlanningDestinationRoot(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
		User user,
		string capabilityId,
		int? sourceId)
	{
		if (!sourceId.HasValue)
		{
			return false;
		}

		// Both lookups use the same id whatever the capability. The switch then reads only the one
		// that matches the capability's prefix.
		var container = project.TestContainerManager.GetTestContainerByID(sourceId.Value);
		var plan = project.TestPlanManager.GetTestPlanByID(sourceId.Value);
		// For move, an item whose parent or container is already null is not offered the root,
		// because it is already there.
		return capabilityId switch
		{
			"project.test-container.copy" => container != null && TestPlanningActionService.CanCopy(project, user, container, null),
			"project.test-container.move" => container?.Parent != null && TestPlanningActionService.CanMove(project, user, container, null),
			"project.test-container.restore" => container != null && TestPlanningActionService.CanRestore(project, user, container, null),
			"project.test-plan.copy" => plan != null && TestPlanningActionService.CanCopy(project, user, plan, null),
			"project.test-plan.move" => plan?.TestContainer != null && TestPlanningActionService.CanMove(project, user, plan, null),
			"project.test-plan.restore" => plan != null && TestPlanningActionService.CanRestore(project, user, plan, null),
			_ => false
		};
	}

	/// <summary>
	/// Tries the root first, then searches every container and stops at the first one that allows
	/// the restore. Listing restore sources therefore scans all containers for each candidate.
	/// </summary>
	private static bool CanRestoreContainerSomewhere(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, TestContainer item)
	{
		return TestPlanningActionService.CanRestore(project, user, item, null)
			|| project.TestContainerManager.GetAllTestContainersDeepFlat().Any(target => TestPlanningActionService.CanRestore(project, user, item, target));
	}

	/// <summary>
	/// Same rule as for containers, applied to a plan. Plan destinations are also containers, so
	/// the scan again covers every container in the project.
	/// </summary>
	private static bool CanRestorePlanSomewhere(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, TestPlan item)
	{
		return TestPlanningActionService.CanRestore(project, user, item, null)
			|| project.TestContainerManager.GetAllTestContainersDeepFlat().Any(target => TestPlanningActionService.CanRestore(project, user, item, target));
	}
}
