/*
 * Serves the JSON list of objects an AI chat action may target, such as test units, test cases and
 * case variants, filtered by the user's permissions and a search text. ActionTargets checks the
 * project, user, chat access, action settings, capability and role, then hands each capability
 * family to its own handler. What remains falls through to the test-library lookups here, which
 * split into source and destination roles; destination lookups use sourceId to drop places the
 * source cannot go. The finders in this file keep 51 sorted matches so the endpoint can report
 * truncation and still send at most 50.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using RuntimeWebMain.AI.Actions;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class ProjectAiChatController : ProjectMvcBaseController
{
    /// <summary>
    /// Requirement-link capabilities get their own destination lookup in FindDestinationTargets
    /// instead of the test-unit list.
    /// </summary>
    private static bool IsRequirementLinkAction(string capabilityId) =>
        capabilityId is "project.test-case.requirement-link.create" or "project.test-case.requirement-link.delete";

    /// <summary>
    /// Dependency capabilities are also routed to a dedicated destination lookup rather than to
    /// test units.
    /// </summary>
    private static bool IsTestCaseDependencyAction(string capabilityId) =>
        capabilityId is "project.test-case.dependency.create" or "project.test-case.dependency.reorder"
            or "project.test-case.dependency.delete";

    /// <summary>
    /// The checks run in a fixed order: the project and user failure first, then chat access, then
    /// whether actions are enabled. A user without access and a project with actions turned off
    /// both get NotFound, not a distinct status.
    /// </summary>
    [HttpGet("actions/targets"), Produces("application/json")]
    public async Task<IActionResult> ActionTargets(string? capabilityId, string? query, string? role, int? sourceId,
        CancellationToken cancellationToken)
    {
        (var project, var user, var failure) = GetProjectAndUser();
        if (failure != null)
            return failure;

        var isAuthorized = await CanAccessProjectChatAsync(project!, user!, cancellationToken);
        if (!isAuthorized)
            return NotFound();

        if (!_actionSettings.IsEffectiveEnabled(project!))
            return NotFound();

        if (!IsTargetedProjectAction(capabilityId))
            return BadRequest(new { error = AiActionLocalization.Error(AiActionErrorCode.InvalidRequest) });

        // A null role means the source list; only "source" or DestinationRole are accepted, and
        // any other value is rejected before dispatch.
        if (role != null && role != "source" && role != DestinationRole)
            return BadRequest(new { error = AiActionLocalization.Error(AiActionErrorCode.InvalidRequest) });

        // Every handler below receives this trimmed, non-null query of at most 200 characters, so
        // none of them has to handle null.
        query = NormalizeTargetQuery(query);
        var currentProject = project!;
        var currentUser = user!;

        // These capability families are dispatched before the destination check further down, so a
        // destination role is not rejected here for them; each handler decides what the role
        // means.
        if (IsProjectPresentationSettingsAction(capabilityId))
            return ProjectPresentationSettingsActionTargets(currentProject, currentUser);

        if (IsObjectPermissionAction(capabilityId))
            return ObjectPermissionActionTargets(currentProject, currentUser, query);

        if (IsProjectUserAction(capabilityId))
            return ProjectUserActionTargets(currentProject, currentUser, capabilityId, query);

        if (IsProjectUserGroupAction(capabilityId))
            return ProjectUserGroupActionTargets(currentProject, currentUser, capabilityId, query);

        if (IsKnowledgeGuidelineAction(capabilityId))
            return await KnowledgeGuidelineActionTargets(currentProject, currentUser, capabilityId, query,
                cancellationToken);

        if (IsChangeIntelligenceAction(capabilityId))
            return ChangeIntelligenceActionTargets(currentProject, currentUser, capabilityId, query);

        if (IsReleaseContextAction(capabilityId))
            return ReleaseContextActionTargets(currentProject, currentUser, capabilityId, query);

        if (IsTestEnvironmentAction(capabilityId))
            return TestEnvironmentActionTargets(currentProject, currentUser, capabilityId, query);

        if (IsTestRunAction(capabilityId))
            return TestRunActionTargets(currentProject, currentUser, capabilityId, query);

        if (IsReviewAction(capabilityId))
            return ReviewActionTargets(currentProject, currentUser, capabilityId, query);

        if (IsDefectLinkAction(capabilityId))
            return DefectLinkActionTargets(currentProject, currentUser, capabilityId, query);

        if (IsDefectWorkflowAction(capabilityId))
            return DefectWorkflowActionTargets(currentProject, currentUser, capabilityId, query);

        // Only the test-library and requirement actions reach this point, so this is where a
        // destination role is refused for a capability without a destination step.
        var destination = role == DestinationRole;
        if (destination && !UsesDestination(capabilityId))
            return BadRequest(new { error = AiActionLocalization.Error(AiActionErrorCode.InvalidRequest) });

        if (IsTestPlanningStructureAction(capabilityId))
            return TestPlanningStructureActionTargets(currentProject, currentUser, capabilityId, query, destination,
                sourceId);

        if (IsPlannedTestContentAction(capabilityId))
            return PlannedTestContentActionTargets(currentProject, currentUser, capabilityId, query, destination,
                sourceId);

        // Requirement actions use their own finder for both roles; every other capability picks
        // the destination or source finder from the role.
        var targets = IsRequirementAction(capabilityId)
            ? FindRequirementTargets(currentProject, currentUser, capabilityId, query, destination, sourceId)
            : destination
                ? FindDestinationTargets(currentProject, currentUser, capabilityId, sourceId, query)
                : FindSourceTargets(currentProject, currentUser, capabilityId, query);
        // allowNone tells the client whether choosing no target, meaning the root, is valid for
        // this capability, role and source.
        var allowNone = IsRequirementAction(capabilityId)
            ? CanUseRequirementRoot(currentProject, currentUser, capabilityId, destination, sourceId)
            : CanUseRoot(currentProject, currentUser, capabilityId, destination, sourceId);
        // The finders keep up to 51 items, so more than 50 means at least one match was dropped.
        // For example, 120 matching units yield 51, which sets truncated to true, and 50 are sent.
        return Ok(new
        {
            allowNone,
            truncated = targets.Length > 50,
            targets = targets.Take(50).Select(item => new
            {
                id = item.Id,
                title = item.Title,
                path = item.Path,
                kind = item.Kind,
                allowedDirections = item.AllowedDirections
            })
        });
    }

    /// <summary>
    /// Attribute actions can list units and cases together, so they take a separate path. Other
    /// capabilities list either test units or test cases, never both, sorted by visual path.
    /// </summary>
    private static ActionTarget[] FindSourceTargets(Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user, string capabilityId, string query)
    {
        if (!IsAttributeAction(capabilityId))
        {
            // Any capability that is not a test-case source is checked against units. A capability
            // with no matching case in CanUseUnitAsSource therefore gives an empty list.
            if (!IsTestCaseSource(capabilityId))
                return project.TestUnitManager.GetAllTestUnits()
                    .Where(unit => CanUseUnitAsSource(project, user, unit, capabilityId))
                    .Where(unit => MatchesTargetQuery(unit, query))
                    .OrderBy(unit => unit.FullVisualPath, StringComparer.CurrentCultureIgnoreCase).Take(51)
                    .Select(ToTarget).ToArray();

            return project.TestCaseManager.GetAllTestCasesDeepFlat()
                .Where(testCase => CanUseCaseAsSource(project, user, testCase, capabilityId))
                .Where(testCase => MatchesTargetQuery(testCase, query))
                .OrderBy(testCase => testCase.FullVisualPath, StringComparer.CurrentCultureIgnoreCase).Take(51)
                .Select(ToTarget).ToArray();
        }

        return FindAttributeSourceTargets(project, user, capabilityId, query);
    }

    /// <summary>
    /// Apart from requirement links and dependencies, destinations are always test units where the
    /// user may paste.
    /// </summary>
    private static ActionTarget[] FindDestinationTargets(Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user, string capabilityId, int? sourceId, string query)
    {
        if (IsRequirementLinkAction(capabilityId))
            return FindRequirementLinkDestinationTargets(project, user, capabilityId, sourceId, query);

        if (IsTestCaseDependencyAction(capabilityId))
            return FindTestCaseDependencyDestinationTargets(project, user, capabilityId, sourceId, query);

        // The source is looked up only for the action kinds that need it. Without a sourceId, the
        // filters that depend on the source are skipped and every pasteable unit stays a
        // candidate.
        var sourceUnit = IsTestUnitStructureAction(capabilityId) && sourceId.HasValue
            ? project.TestUnitManager.GetTestUnitByID(sourceId.Value)
            : null;
        var sourceCase = IsTestCaseParentChange(capabilityId) && sourceId.HasValue
            ? project.TestCaseManager.GetTestCaseByID(sourceId.Value)
            : null;
        // Filters run in order: pasteable units; not the source unit itself or any of its
        // descendants, since a unit cannot be placed inside itself; for a unit move, not its
        // current parent; for a case move, not the unit that already holds the case. The query
        // filter runs last.
        return project.TestUnitManager.GetAllTestUnits()
            .Where(unit => TestLibraryStructureService.CanPaste(project, user, unit))
            .Where(unit => sourceUnit == null || !TestLibraryStructureService.IsSameOrDescendant(unit, sourceUnit))
            .Where(unit => capabilityId != "project.test-unit.move" || sourceUnit == null ||
                           !TestLibraryStructureService.HaveSameIdentity(sourceUnit.Parent, unit))
            .Where(unit => capabilityId != "project.test-case.move" || sourceCase == null ||
                           !TestLibraryStructureService.HaveSameIdentity(sourceCase.TestUnit, unit))
            .Where(unit => MatchesTargetQuery(unit, query))
            .OrderBy(unit => unit.FullVisualPath, StringComparer.CurrentCultureIgnoreCase).Take(51).Select(ToTarget)
            .ToArray();
    }

    /// <summary>
    /// Maps each unit capability to its permission check; an unknown capability yields false, so no
    /// unit is listed. Reorder counts as usable when the unit can move in at least one direction.
    /// </summary>
    private static bool CanUseUnitAsSource(Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user, TestUnit unit, string capabilityId)
    {
        return capabilityId switch
        {
            "project.test-unit.create" => TestLibraryCreateService.CanCreateTestUnit(project, user, unit),
            "project.test-case.create" => TestLibraryCreateService.CanCreateTestCase(project, user, unit, false),
            "project.test-unit.update" => TestLibraryBasicsService.CanUpdate(project, user, unit),
            "project.test-unit.copy" => TestLibraryStructureService.CanCopySource(project, user, unit),
            "project.test-unit.move" => TestLibraryStructureService.CanMoveSource(project, user, unit),
            "project.test-unit.reorder" => TestLibraryStructureService.CanReorder(project, user, unit,
                                               TestLibraryReorderDirection.Up) ||
                                           TestLibraryStructureService.CanReorder(project, user, unit,
                                               TestLibraryReorderDirection.Down),
            "project.test-unit.delete" => CanDeleteThroughAction(project, user, unit),
            "project.test-library.promoted-attributes.update" => CanUsePromotedAttributes(project, user, unit),
            "project.test-library.object-attributes.apply" => CanUseObjectAttributes(project, user, unit),
            _ => false
        };
    }

    private static bool CanUseCaseAsSource(Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user, TestCase testCase, string capabilityId)
    {
        // Variant replacement also needs test variants switched on in project settings.
        // Variant-text updates need at least one existing variant. Quick-row replacement needs a
        // quick case with a quick style and variants. Dependency actions accept a case only when
        // the dependency service resolves it as a source.
        return capabilityId switch
        {
            "project.test-case.update" => TestLibraryBasicsService.CanUpdate(project, user, testCase),
            "project.test-case.copy" => TestLibraryStructureService.CanCopySource(project, user, testCase),
            "project.test-case.move" => TestLibraryStructureService.CanMoveSource(project, user, testCase),
            "project.test-case.reorder" => TestLibraryStructureService.CanReorder(project, user, testCase,
                                               TestLibraryReorderDirection.Up) ||
                                           TestLibraryStructureService.CanReorder(project, user, testCase,
                                               TestLibraryReorderDirection.Down),
            "project.test-case.delete" => CanDeleteThroughAction(project, user, testCase),
            "project.test-case.variants.replace" => project.Settings.UseTestVariants &&
                                                    TestLibraryVariantService.CanEdit(project, user, testCase),
            "project.test-case.variant-texts.update" => testCase.Variants.Count > 0 &&
                                                        TestLibraryVariantService.CanEdit(project, user, testCase),
            "project.test-case.quick-rows.replace" => testCase.IsQuick && testCase.QuickStyle != null &&
                                                      testCase.Variants.Count > 0 &&
                                                      TestLibraryVariantService.CanEdit(project, user, testCase),
            "project.test-library.promoted-attributes.update" => CanUsePromotedAttributes(project, user, testCase),
            "project.test-library.object-attributes.apply" => CanUseObjectAttributes(project, user, testCase),
            "project.test-case.requirement-link.create" or "project.test-case.requirement-link.delete" =>
                TestLibraryRequirementLinkService.CanUseTestCase(project, user, testCase),
            "project.test-case.dependency.reorder" or "project.test-case.dependency.create"
                or "project.test-case.dependency.delete" =>
                TestCaseDependencyService.ResolveSource(project, user, testCase.ID).IsSuccess,
            "project.test-case.attachment.upload" or "project.test-case.attachment.delete" or
                "project.test-case.attachment.update" =>
                TestLibraryAttachmentService.CanEdit(project, user, testCase),
            _ => false
        };
    }

    /// <summary>
    /// Deletion through an action needs structural delete permission. If the unit or any child is
    /// referenced by a test plan, the project setting must also allow deleting such pool elements.
    /// </summary>
    private static bool CanDeleteThroughAction(Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user, TestUnit unit)
    {
        return TestLibraryStructureService.CanDelete(project, user, unit) &&
               (!project.TestUnitManager.HasElementOrChildrenTestPlanReferences(unit) ||
                project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences);
    }

    /// <summary>
    /// Same rule as the unit overload: a case referenced by a test plan, directly or through
    /// children, can be deleted only when the project setting allows it.
    /// </summary>
    private static bool CanDeleteThroughAction(Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user, TestCase testCase)
    {
        return TestLibraryStructureService.CanDelete(project, user, testCase) &&
               (!project.TestCaseManager.HasElementOrChildrenTestPlanReferences(testCase) ||
                project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences);
    }

    /// <summary>
    /// Decides whether the root, meaning no parent unit, is a valid choice. Creating a unit may
    /// target the root in either role; otherwise the root is offered only as a destination for a
    /// known source unit.
    /// </summary>
    private static bool CanUseRoot(Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user, string capabilityId, bool destination, int? sourceId)
    {
        if (capabilityId == "project.test-unit.create")
            return TestLibraryCreateService.CanCreateTestUnit(project, user);

        // A source list, or a destination list without a source, never offers the root for these
        // capabilities.
        if (!destination || sourceId == null)
            return false;

        var sourceUnit = project.TestUnitManager.GetTestUnitByID(sourceId.Value);
        if (sourceUnit == null)
            return false;

        // A move to the root is offered only when the unit currently has a parent, so a unit
        // already at the root is not offered a move to where it is. Case moves and every other
        // capability fall to false.
        return capabilityId switch
        {
            "project.test-unit.copy" => TestLibraryStructureService.CanCopy(project, user, sourceUnit),
            "project.test-unit.move" => sourceUnit.Parent != null &&
                                        TestLibraryStructureService.CanMove(project, user, sourceUnit),
            _ => false
        };
    }

    /// <summary>
    /// An empty or whitespace query matches everything. Otherwise the title or full path must
    /// contain it, ignoring case in the current culture; a null title falls back to checking the
    /// path alone.
    /// </summary>
    private static bool MatchesTargetQuery(TestUnit unit, string query)
    {
        return string.IsNullOrWhiteSpace(query) ||
               (unit.Title?.Contains(query, StringComparison.CurrentCultureIgnoreCase) == true ||
                unit.FullVisualPath.Contains(query, StringComparison.CurrentCultureIgnoreCase));
    }

    private static bool MatchesTargetQuery(TestCase testCase, string query)
    {
        return string.IsNullOrWhiteSpace(query) ||
               (testCase.Title?.Contains(query, StringComparison.CurrentCultureIgnoreCase) == true ||
                testCase.FullVisualPath.Contains(query, StringComparison.CurrentCultureIgnoreCase));
    }

    /// <summary>
    /// Null becomes empty and surrounding whitespace is removed before the length cap. A
    /// 250-character query keeps its first 200 characters.
    /// </summary>
    private static string NormalizeTargetQuery(string? query)
    {
        query = query?.Trim() ?? string.Empty;
        return query.Length <= 200 ? query : query[..200];
    }

    /// <summary>
    /// The kind string lets the client tell units from cases; a null title is sent as an empty
    /// string.
    /// </summary>
    private static ActionTarget ToTarget(TestUnit unit)
    {
        return new ActionTarget(unit.ID, unit.Title ?? string.Empty, unit.FullVisualPath, "unit");
    }

    private static ActionTarget ToTarget(TestCase testCase)
    {
        return new ActionTarget(testCase.ID, testCase.Title ?? string.Empty, testCase.FullVisualPath, "case");
    }

    /// <summary>
    /// Planned-variant attributes are resolved elsewhere. For every other capability, units and
    /// cases are collected into one list and sorted together by path, so units and cases interleave
    /// in the result.
    /// </summary>
    private static ActionTarget[] FindAttributeSourceTargets(Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user, string capabilityId, string query)
    {
        if (capabilityId == "project.planned-test-case-variant.promoted-attributes.update")
            return FindPlannedVariantAttributeSourceTargets(project, user, query);

        var targets = new List<ActionTarget>();
        foreach (var unit in project.TestUnitManager.GetAllTestUnits())
        {
            if (CanUseUnitAsSource(project, user, unit, capabilityId) && MatchesTargetQuery(unit, query))
                targets.Add(ToTarget(unit));
        }

        foreach (var testCase in project.TestCaseManager.GetAllTestCasesDeepFlat())
        {
            if (CanUseCaseAsSource(project, user, testCase, capabilityId) && MatchesTargetQuery(testCase, query))
                targets.Add(ToTarget(testCase));

            // Promoted-attribute updates also offer each case variant as a target. Its title falls
            // back to the case title, and its path is the case path followed by " / " and that
            // title.
            if (capabilityId == "project.test-library.promoted-attributes.update")
                foreach (var variant in testCase.Variants)
                {
                    var title = !string.IsNullOrWhiteSpace(variant.TitleIntelligent)
                        ? variant.TitleIntelligent
                        : testCase.Title ?? string.Empty;
                    var path = testCase.FullVisualPath + " / " + title;
                    // The attribute target carries the variant's kind, title, link and owning case
                    // so the attribute service can check permission on the variant itself.
                    var target = new TestLibraryAttributeTarget("case-variant", variant, title,
                        $"/project/test-library/case/{testCase.ID}?variantId={variant.ID}", testCase);
                    // The variant's query is matched against the combined path only; since that
                    // path ends with the variant title, a title match still counts.
                    if (TestLibraryAttributeService.CanUsePromotedAttributes(project, user, target) &&
                        (string.IsNullOrWhiteSpace(query) ||
                         path.Contains(query, StringComparison.CurrentCultureIgnoreCase)))
                        targets.Add(new ActionTarget(variant.ID, title, path, "case-variant"));
                }
        }

        // Unlike the other finders, the full list is built before the cap. Sorting by path happens
        // first, then 51 are kept so the endpoint can still detect truncation.
        return targets.OrderBy(target => target.Path, StringComparer.CurrentCultureIgnoreCase).Take(51).ToArray();
    }
}
