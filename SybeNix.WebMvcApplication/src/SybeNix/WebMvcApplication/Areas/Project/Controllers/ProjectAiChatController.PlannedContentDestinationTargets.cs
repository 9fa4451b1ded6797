/*
 * Finds the destinations a planned test unit, planned test case or test case can be sent to, and
 * checks whether a user may use any planned-content or requirement action at all. A destination
 * lookup resolves the source by ID, lists candidate test plans or planned units, keeps the ones
 * the action services allow for the capability, turns them into ActionTarget records, then filters
 * them by query text and caps the result. The permission probes chain per-item checks with
 * short-circuiting ||, so they stop at the first allowed action. Every helper is static and keeps
 * no state between calls.
 */
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;
public sealed partial class ProjectAiChatController : ProjectMvcBaseController
{
    /// <summary>
    /// Returns an empty array when there is no source ID, when the capability is not a
    /// planned-content parent change, or when the source cannot be resolved. Unit capabilities go
    /// through the first branch. Every other capability that passes the guard goes through the case
    /// branch.
    /// </summary>
    static ActionTarget[] FindPlannedContentDestinationTargets(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, string capabilityId, string query, int? sourceId)
    {
        if (!sourceId.HasValue || !IsPlannedTestContentParentChange(capabilityId)) return [];
        IEnumerable<ActionTarget> items;
        // Only these two exact IDs pick the unit branch.
        if (capabilityId is "project.planned-test-unit.copy" or "project.planned-test-unit.move")
        {
            if (PlannedContentActionService.ResolveUnit(project, sourceId.Value) is not { } source) return [];
            // Candidates are each test plan root, whose target has a null Parent, followed by each
            // template-context planned unit under its own plan. For move, a candidate that
            // SameLocation reports as the unit's current location is dropped before CanMove is
            // asked.
            items = project.TestPlanManager.GetAllTestPlansDeepFlat().Select(plan => new PlannedTestUnitTarget(plan, null))
                .Concat(project.TestRunManager.GetAllPlannedTestUnitsDeepFlat().Where(unit => unit.IsTemplateContext).Select(unit => new PlannedTestUnitTarget(unit.TestPlan, unit)))
                .Where(target => capabilityId == "project.planned-test-unit.copy" ? PlannedContentActionService.CanCopy(project, user, source, target) : !PlannedTestContentStructureService.SameLocation(source, target) && PlannedContentActionService.CanMove(project, user, source, target))
                .Select(target => ToPlannedContentTarget(target));
        }
        else
        {
            // Inside this branch, any capability other than case copy is checked as a move.
            if (PlannedContentActionService.ResolveCase(project, sourceId.Value) is not { } source2) return [];
            // Only template-context units can receive a case. For a move, the case's current
            // parent unit is excluded by ID. If the case has no parent, null never equals an ID,
            // so that part lets every unit through.
            items = project.TestRunManager.GetAllPlannedTestUnitsDeepFlat().Where(unit => unit.IsTemplateContext).Where(target => capabilityId == "project.planned-test-case.copy" ? PlannedContentActionService.CanCopy(project, user, source2, target) : source2.PlannedTestUnit?.ID != target.ID && PlannedContentActionService.CanMove(project, user, source2, target)).Select(target => ToPlannedContentTarget(target));
        }
        // Both branches share the same filtering, ordering and cap.
        return FilterPlannedContentTargets(items, query);
    }
    /// <summary>
    /// A null or whitespace query keeps every item. Otherwise the query must occur in the title or
    /// the path, ignoring case under the current culture. For example, "login" matches the path
    /// "Smoke / Login checks". Results are sorted by path, and at most 51 are returned.
    /// </summary>
    static ActionTarget[] FilterPlannedContentTargets(IEnumerable<ActionTarget> items, string query) => items.Where(item => string.IsNullOrWhiteSpace(query) || item.Title.Contains(query, StringComparison.CurrentCultureIgnoreCase) || item.Path.Contains(query, StringComparison.CurrentCultureIgnoreCase)).OrderBy(item => item.Path, StringComparer.CurrentCultureIgnoreCase).Take(51).ToArray();
    /// <summary>
    /// Passing an empty query makes the library and synchronization lookups return every allowed
    /// target, so any non-empty result means some action is available. The checks run in the order
    /// written and stop at the first true.
    /// </summary>
    static bool CanUseAnyPlannedTestContentAction(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user) => FindPlannedLibraryTargetItems(project, user, string.Empty).Length > 0 || FindPlannedSynchronizationTargets(project, user, string.Empty).Length > 0 || project.TestRunManager.GetAllPlannedTestUnitsDeepFlat().Any(item => CanUseAnyPlannedUnitAction(project, user, item)) || project.TestRunManager.GetAllPlannedTestCasesDeepFlat().Any(item => CanUseAnyPlannedCaseAction(project, user, item));
    static bool CanUseAnyPlannedUnitAction(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, PlannedTestUnit item)
    {
        // The probe target is the unit's current location, with its plan and parent, so copy and
        // move are checked against where the unit already is rather than a chosen destination.
        PlannedTestUnitTarget target = new(item.TestPlan, item.Parent);
        return PlannedContentActionService.CanUpdate(project, user, item) || PlannedContentActionService.CanCopy(project, user, item, target) || PlannedContentActionService.CanMove(project, user, item, target) || PlannedContentActionService.CanReorder(project, user, item) || PlannedContentActionService.CanDelete(project, user, item);
    }
    static bool CanUseAnyPlannedCaseAction(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, PlannedTestCase item)
    {
        PlannedTestUnit? target = item.PlannedTestUnit;
        // Because && binds tighter than ||, the parent-unit requirement applies only to the
        // grouped checks. The variant text and quick-row checks are tried even when the case has
        // no parent unit.
        return target is not null && (PlannedContentActionService.CanUpdate(project, user, item) || PlannedContentActionService.CanCopy(project, user, item, target) || PlannedContentActionService.CanMove(project, user, item, target) || PlannedContentActionService.CanReorder(project, user, item) || PlannedContentActionService.CanDelete(project, user, item)) || PlannedVariantContentActionService.CanUpdateTexts(project, user, item) || PlannedVariantContentActionService.CanReplaceQuickRows(project, user, item);
    }
    static bool CanUsePlannedUnitSource(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, PlannedTestUnit item, string capabilityId)
    {
        // Uses the same current-location target as CanUseAnyPlannedUnitAction, so copy and move
        // are judged against the unit's present parent.
        PlannedTestUnitTarget target = new(item.TestPlan, item.Parent);
        // An unrecognised capability ID yields false rather than an error.
        return capabilityId switch
        {
            "project.planned-test-unit.update" => PlannedContentActionService.CanUpdate(project, user, item),
            "project.planned-test-unit.copy" => PlannedContentActionService.CanCopy(project, user, item, target),
            "project.planned-test-unit.move" => PlannedContentActionService.CanMove(project, user, item, target),
            "project.planned-test-unit.reorder" => PlannedContentActionService.CanReorder(project, user, item),
            "project.planned-test-unit.delete" => PlannedContentActionService.CanDelete(project, user, item),
            _ => false
        };
    }
    static bool CanUsePlannedCaseSource(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, PlannedTestCase item, string capabilityId)
    {
        // Here a case without a parent unit is refused for every capability, the variant ones
        // included, unlike the grouping in CanUseAnyPlannedCaseAction.
        if (item.PlannedTestUnit is not { } target) return false;
        return capabilityId switch
        {
            "project.planned-test-case.update" => PlannedContentActionService.CanUpdate(project, user, item),
            "project.planned-test-case.copy" => PlannedContentActionService.CanCopy(project, user, item, target),
            "project.planned-test-case.move" => PlannedContentActionService.CanMove(project, user, item, target),
            "project.planned-test-case.reorder" => PlannedContentActionService.CanReorder(project, user, item),
            "project.planned-test-case.delete" => PlannedContentActionService.CanDelete(project, user, item),
            "project.planned-test-case-variant.texts.update" => PlannedVariantContentActionService.CanUpdateTexts(project, user, item),
            "project.planned-test-case-variant.quick-rows.replace" => PlannedVariantContentActionService.CanReplaceQuickRows(project, user, item),
            _ => false
        };
    }
    /// <summary>
    /// The path falls back to the title, then to an empty string, so Path is never null and the
    /// query filter can call Contains on it.
    /// </summary>
    static ActionTarget ToPlannedContentTarget(PlannedTestUnit item, IReadOnlyList<string>? allowedDirections = null) => new(item.ID, item.Title ?? string.Empty, item.FullVisualPath ?? item.Title ?? string.Empty, "planned-test-unit", allowedDirections);
    static ActionTarget ToPlannedContentTarget(PlannedTestCase item, IReadOnlyList<string>? allowedDirections = null) => new(item.ID, item.Title ?? string.Empty, item.FullVisualPath ?? item.Title ?? string.Empty, "planned-test-case", allowedDirections);
    /// <summary>
    /// A null Parent means the plan root itself, so the plan becomes a "test-plan-template" target
    /// with no allowed directions. Otherwise the target is the parent unit's own entry.
    /// </summary>
    static ActionTarget ToPlannedContentTarget(PlannedTestUnitTarget target) => target.Parent is null ? new(target.Plan.ID, target.Plan.Title ?? string.Empty, target.Plan.FullVisualPath ?? target.Plan.Title ?? string.Empty, "test-plan-template") : ToPlannedContentTarget(target.Parent);
    static ActionTarget[] FindPlannedVariantAttributeSourceTargets(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, string query)
    {
        // One service instance is reused for every variant in the scan.
        TestLibraryAttributeService service = new();
        // Flattens all variants of all planned cases and drops those that produced no target.
        // Unlike FilterPlannedContentTargets, the query is matched against the path only. Results
        // are sorted by path and capped at 51.
        return project.TestRunManager.GetAllPlannedTestCasesDeepFlat().SelectMany(plannedCase => plannedCase.Variants.Select(variant => CreatePlannedVariantAttributeTarget(service, project, user, plannedCase.FullVisualPath, variant.ID))).Where(target => target != null).Select(target => target!).Where(target => string.IsNullOrWhiteSpace(query) || target.Path.Contains(query, StringComparison.CurrentCultureIgnoreCase)).OrderBy(target => target.Path, StringComparer.CurrentCultureIgnoreCase).Take(51).ToArray();
    }
    static ActionTarget? CreatePlannedVariantAttributeTarget(TestLibraryAttributeService service, Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, string plannedCasePath, int variantId)
    {
        // Returns null when the variant ID does not resolve or the user may not use promoted
        // attributes. The caller then discards that variant.
        TestLibraryAttributeTarget? target = service.ResolveTarget(project, "planned-case-variant", variantId);
        if (target is null || !service.CanUsePromotedAttributes(project, user, target)) return null;
        // The path joins the case path and the variant title. For example, case path "Plan A /
        // Case 1" and title "Firefox" give "Plan A / Case 1 / Firefox".
        return new ActionTarget(target.Item.ID, target.Title, plannedCasePath + " / " + target.Title, target.Kind);
    }
    /// <summary>
    /// Only reports whether the user may update presentation settings. It always sends an empty
    /// item list with hasMore false, since this capability offers nothing to pick.
    /// </summary>
    static IActionResult ProjectPresentationSettingsActionTargets(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user) => new OkObjectResult(new { available = ProjectPresentationSettings.CanUpdate(project, user), hasMore = false, items = Array.Empty<object>() });
    static ActionTarget[] FindRequirementLinkDestinationTargets(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, string capabilityId, int? sourceId, string query)
    {
        // Without a source ID, or if the ID matches no test case, there is nothing to link from.
        if (!sourceId.HasValue) return [];
        TestCase? testCase = project.TestCaseManager.GetTestCaseByID(sourceId.Value);
        if (testCase is null) return [];
        // Only the exact create capability maps to Create. Any other capability ID reaching this
        // method is treated as Remove.
        TestLibraryRequirementLinkOperation operation = capabilityId == "project.test-case.requirement-link.create" ? TestLibraryRequirementLinkOperation.Create : TestLibraryRequirementLinkOperation.Remove;
        // The limit of 51 is passed to the service, so the cap is applied there rather than here.
        return TestLibraryRequirementLinkService.FindTargets(project, user, testCase, operation, query, 51).Select(ToTarget).ToArray();
    }
    /// <summary>
    /// Unlike the planned-content mappers, the chapter path is passed through without a fallback.
    /// </summary>
    static ActionTarget ToTarget(ReqChapter chapter) => new(chapter.ID, chapter.Title ?? string.Empty, chapter.FullVisualPath, "requirement");
    static bool CanUseAnyRequirementAction(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user)
    {
        // Disabled requirements short-circuit every later check.
        if (!project.Settings.RequirementsEnabled) return false;
        // A root-level import destination is probed with ID 0.
        if (RequirementWordImportService.ResolveDestination(project, user, "root", 0) is not null) return true;
        // A null parent asks about creating directly at the root.
        if (RequirementActionService.CanCreateFolder(project, user, null) || RequirementActionService.CanCreateDocument(project, user, null))
            return true;
        // Scans folders, returning true at the first folder that allows an import or any folder
        // action.
        if (project.RequirementsManager.GetAllReqFolders().Any(folder => RequirementWordImportService.ResolveDestination(project, user, "folder", folder.ID) is not null || RequirementActionService.CanCreateFolder(project, user, folder) || RequirementActionService.CanCreateDocument(project, user, folder) || RequirementActionService.CanUpdate(project, user, folder) || RequirementActionService.CanCopySource(project, user, folder) || RequirementActionService.CanMoveSource(project, user, folder) || RequirementActionService.CanDelete(project, user, folder)))
            return true;
        // Documents are checked the same way, with chapter creation in place of folder and
        // document creation.
        if (project.RequirementsManager.GetAllReqDocuments().Any(document => RequirementWordImportService.ResolveDestination(project, user, "document", document.ID) is not null || RequirementActionService.CanCreateChapter(project, user, document) || RequirementActionService.CanUpdate(project, user, document) || RequirementActionService.CanCopySource(project, user, document) || RequirementActionService.CanMoveSource(project, user, document) || RequirementActionService.CanDelete(project, user, document)))
            return true;
        // Chapters come last, including nested ones, since the list is flattened. If no chapter
        // allows anything, the method returns false.
        return project.RequirementsManager.GetAllReqChaptersDeepFlat().Any(chapter => RequirementWordImportService.ResolveDestination(project, user, "chapter", chapter.ID) is not null || RequirementActionService.CanCreateChapter(project, user, chapter) || RequirementActionService.CanUpdate(project, user, chapter) || RequirementActionService.CanCopySource(project, user, chapter) || RequirementActionService.CanMoveSource(project, user, chapter) || RequirementActionService.CanDelete(project, user, chapter));
    }
}
