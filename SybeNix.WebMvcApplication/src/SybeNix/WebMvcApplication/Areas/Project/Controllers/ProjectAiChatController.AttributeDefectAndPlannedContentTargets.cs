/*
 * Builds the lists of candidate targets that AI chat actions offer for defect links, the defect
 * workflow, test case dependencies and planned test content, and wraps test units and cases so the
 * attribute service can check access to them. Each target finder asks for up to 51 matches. The
 * responses then return at most 50 items and set mayBeIncomplete when the 51st exists. Planned
 * content targets come from the project's test run and test plan managers and are filtered by the
 * query text. Dependency reorder targets and planned unit and case reorder targets also carry the
 * directions each item may still move.
 */
using DevExtreme.AspNet.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Text.Json;
using System.Text.Json.Serialization;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
	public sealed partial class ProjectAiChatController : ProjectMvcBaseController
    {
        private static bool CanUsePromotedAttributes(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit unit)
        {
            // A unit is wrapped with kind "unit", its title or an empty string when the title is
            // null, a path built from its ID, and null as the last argument; the case overloads
            // pass the case itself there instead.
            return TestLibraryAttributeService.CanUsePromotedAttributes(project, user, new TestLibraryAttributeTarget("unit", unit, unit.Title ?? string.Empty, $"/project/test-library/unit/{unit.ID}", null));
        }

        private static bool CanUsePromotedAttributes(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase testCase)
        {
            return TestLibraryAttributeService.CanUsePromotedAttributes(project, user, new TestLibraryAttributeTarget("case", testCase, testCase.Title ?? string.Empty, $"/project/test-library/case/{testCase.ID}", testCase));
        }

        private static bool CanUseObjectAttributes(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit unit)
        {
            return TestLibraryAttributeService.CanUseObjectAttributes(project, user, new TestLibraryAttributeTarget("unit", unit, unit.Title ?? string.Empty, $"/project/test-library/unit/{unit.ID}", null));
        }

        private static bool CanUseObjectAttributes(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase testCase)
        {
            return TestLibraryAttributeService.CanUseObjectAttributes(project, user, new TestLibraryAttributeTarget("case", testCase, testCase.Title ?? string.Empty, $"/project/test-library/case/{testCase.ID}", testCase));
        }

        private static IActionResult DefectLinkActionTargets(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, string capabilityId, string query)
        {
            // Only the exact link capability id selects Link; every other id, including an unknown
            // one, is treated as Unlink.
            var operation = capabilityId == "project.defect-link.link" ? DefectLinkOperation.Link : DefectLinkOperation.Unlink;
            // It asks for 51 rather than 50 so that a 51st result shows more exist: with 51 found,
            // mayBeIncomplete is true and 50 items are sent.
            var targets = new DefectLinkService().FindTargets(project, user, operation, query, 51);
            return new OkObjectResult(new
            {
                status = false,
                mayBeIncomplete = targets.Count > 50,
                items = targets.Take(50).Select(item => new { id = item.Id, title = item.Title, path = item.Path, kind = item.Kind, linkCount = item.LinkCount }),
            });
        }
        private static IActionResult DefectWorkflowActionTargets(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, string capabilityId, string query)
        {
            // Any capability id other than create and comment falls through to RefreshStatus.
            var operation = capabilityId switch
            {
                "project.defect.create" => DefectWorkflowOperation.Create,
                "project.defect.comment.add" => DefectWorkflowOperation.Comment,
                _ => DefectWorkflowOperation.RefreshStatus,
            };
            var targets = new DefectWorkflowService().FindTargets(project, user, operation, query, 51);
            return new OkObjectResult(new
            {
                status = false,
                mayBeIncomplete = targets.Count > 50,
                items = targets.Take(50).Select(item => new { id = item.Id, title = item.Title, path = item.Path, kind = item.Kind, linkCount = item.LinkCount }),
            });
        }

        /// <summary>
        /// A limit of 1 is enough to learn whether any target exists. Because of the short-circuit,
        /// the Unlink query runs only when Link found nothing.
        /// </summary>
        private static bool CanUseAnyDefectLinkAction(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            var service = new DefectLinkService();
            return service.FindTargets(project, user, DefectLinkOperation.Link, null, 1).Count > 0
                || service.FindTargets(project, user, DefectLinkOperation.Unlink, null, 1).Count > 0;
        }

        private static ActionTarget[] FindTestCaseDependencyDestinationTargets(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, string capabilityId, int? sourceId, string query)
        {
            // Without a source test case there is nothing to depend from, so the result is empty
            // for every capability.
            if (!sourceId.HasValue) return [];
            if (capabilityId == "project.test-case.dependency.create")
                return TestCaseDependencyService.FindTargets(project, user, sourceId.Value, TestCaseDependencyOperation.Create, query, 51).Select(ToTarget).ToArray();

            // Capabilities other than create list the source's existing dependencies. A null
            // context, where the source could not be resolved, yields no targets.
            var context = TestCaseDependencyService.CreateContext(project, user, sourceId.Value);
            if (context == null) return [];
            // The index is captured before the query filter, so move directions reflect each
            // dependency's place in the full list: the third of four still gets all four
            // directions even if it is the only match.
            return context.Dependencies
                .Select((item, index) => new { Item = item, OriginalIndex = index })
                .Where(entry => string.IsNullOrWhiteSpace(query) || entry.Item.TargetTitle.Contains(query, StringComparison.CurrentCultureIgnoreCase) || entry.Item.TargetPath.Contains(query, StringComparison.CurrentCultureIgnoreCase))
                .Take(51)
                .Select(entry => new ActionTarget(
                    entry.Item.DependencyId,
                    entry.Item.TargetTitle,
                    string.IsNullOrWhiteSpace(entry.Item.TargetPath) ? entry.Item.TargetTitle : $"{entry.Item.TargetPath} / {entry.Item.TargetTitle}",
                    "test-case-dependency",
                    capabilityId == "project.test-case.dependency.reorder" ? AllowedDirections(entry.OriginalIndex, context.Dependencies.Count) : null))
                .ToArray();
        }

        /// <summary>
        /// For index 0 of 3 the result is down and last, for index 2 of 3 it is first and up, and a
        /// single item gets an empty array.
        /// </summary>
        private static string[] AllowedDirections(int index, int count)
        {
            var result = new List<string>();
            if (index > 0) { result.Add("first"); result.Add("up"); }
            if (index < count - 1) { result.Add("down"); result.Add("last"); }
            return result.ToArray();
        }

        private IActionResult PlannedTestContentActionTargets(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, string capabilityId, string query, bool destination, int? sourceId)
        {
            // The destination flag chooses between the destination and source finders. Both return
            // arrays, so the 50-item cap and the incomplete flag are applied here in the same way
            // as the defect responses, but without linkCount.
            var targets = destination ? FindPlannedContentDestinationTargets(project, user, capabilityId, query, sourceId) : FindPlannedContentSourceTargets(project, user, capabilityId, query);
            return Ok(new
            {
                status = false,
                mayBeIncomplete = targets.Length > 50,
                items = targets.Take(50).Select(item => new { id = item.Id, title = item.Title, path = item.Path, kind = item.Kind }),
            });
        }


        private static ActionTarget[] FindPlannedContentSourceTargets(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, string capabilityId, string query)
        {
            // The library add and synchronize capabilities have their own lookups; all other
            // planned capabilities list planned units or cases directly.
            if (capabilityId == "project.planned-test-content.add-from-library")
                return FindPlannedLibraryTargetItems(project, user, query);
            if (capabilityId == "project.planned-test-case.synchronize-from-library")
                return FindPlannedSynchronizationTargets(project, user, query);

            // Ids starting with the planned-test-unit prefix list planned units, and every other
            // id lists planned cases. Directions are attached only for the matching reorder
            // capability and are null otherwise.
            var targets = capabilityId.StartsWith("project.planned-test-unit.", StringComparison.Ordinal)
                ? project.TestRunManager.GetAllPlannedTestUnitsDeepFlat()
                    .Where(item => CanUsePlannedUnitSource(project, user, item, capabilityId))
                    .Select(item => ToPlannedContentTarget(item, capabilityId == "project.planned-test-unit.reorder" ? PlannedTestContentStructureService.GetAllowedDirections(item) : null))
                : project.TestRunManager.GetAllPlannedTestCasesDeepFlat()
                    .Where(item => CanUsePlannedCaseSource(project, user, item, capabilityId))
                    .Select(item => ToPlannedContentTarget(item, capabilityId == "project.planned-test-case.reorder" ? PlannedTestContentStructureService.GetAllowedDirections(item) : null));
            // Only this final step applies the query; the candidates above are gathered and
            // permission-checked in full first.
            return FilterPlannedContentTargets(targets, query);
        }

        private static ActionTarget[] FindPlannedLibraryTargetItems(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, string query)
        {
            // One service instance resolves both kinds of source: test plan templates and planned
            // test units.
            var service = new PlannedTestLibraryAddService();
            var listTargets = project.TestPlanManager.GetAllTestPlansDeepFlat()
                .Select(plan => service.ResolveTarget(project, user, "test-plan-template", plan.ID))
                .Where(target => target != null)
                .Select(target => new ActionTarget(target.Id, target.Title, target.Path, target.Kind, null));
            var sequenceTargets = project.TestRunManager.GetAllPlannedTestUnitsDeepFlat()
                .Select(unit => service.ResolveTarget(project, user, "planned-test-unit", unit.ID))
                .Where(target => target != null)
                .Select(target => new ActionTarget(target.Id, target.Title, target.Path, target.Kind, null));
            return FilterPlannedContentTargets(listTargets.Concat(sequenceTargets), query);
        }

        private static ActionTarget[] FindPlannedSynchronizationTargets(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, string query)
        {
            // Here the query and the 51 limit go straight to the service instead of
            // FilterPlannedContentTargets. Every item is labelled as a test plan template whatever
            // its origin.
            return new PlannedTestCaseSynchronizationService().FindAvailablePlans(project, user, query, 51)
                .Select(item => new ActionTarget(item.Id, item.Title, item.Path, "test-plan-template", null))
                .ToArray();
        }

    }
}
