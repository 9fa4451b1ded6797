/*
 * Builds change-detection fingerprints and previews for AI actions on planned test units and
 * planned test cases, and commits title updates. Each fingerprint combines the item, its template
 * or run context and its sibling order through HashFingerprint. The Prepare methods check
 * permissions, build a summary JSON and store a draft in _previewStore together with a
 * fingerprint. The Commit methods resolve the item again from the draft's stored itemId and call
 * EnsureTargetUnchanged before PlannedContentStructureService.Update. Non-success service codes
 * are turned into AiActionException errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using VelbeLio;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Expands a unit or case into the objects that PlannedTestContentStructureService reports as
    /// its logical content; any other object is fingerprinted alone. Sorting by table name
    /// (ordinal) and then ID makes the result independent of the order the service returns them in.
    /// </summary>
    private static string PlannedLogicalFingerprint(DBObjectBase item)
    {
        IReadOnlyList<DBObjectBase> logicalObjects = item switch
        {
            PlannedTestUnit unit => PlannedTestContentStructureService.GetLogicalObjects(unit),
            PlannedTestCase testCase => PlannedTestContentStructureService.GetLogicalObjects(testCase),
            _ => new[] { item },
        };
        return
            HashFingerprint(
                logicalObjects
                    .OrderBy(value => value.TableName, StringComparer.Ordinal)
                    .ThenBy(value => value.ID)
                    .Select(StructuralObjectFingerprint)
                    .ToArray());
    }

    /// <summary>
    /// Typed entry point so callers can pass unit sibling lists straight from UnitSiblings.
    /// </summary>
    private static string PlannedUnitOrderFingerprint(
        IEnumerable<PlannedTestUnit> items)
    {
        return PlannedOrderFingerprint(items.Cast<DBObjectBase>());
    }

    /// <summary>
    /// Typed entry point for case sibling lists from CaseSiblings.
    /// </summary>
    private static string PlannedCaseOrderFingerprint(
        IEnumerable<PlannedTestCase> items)
    {
        return PlannedOrderFingerprint(items.Cast<DBObjectBase>());
    }

    /// <summary>
    /// Every item must implement IOrderPosition, or the cast throws InvalidCastException. Items are
    /// ordered by position, with ties broken by table name and then ID. Each entry joins table
    /// name, ID, position and UTC modification ticks with colons, using invariant culture. For
    /// example, ID 7 at position 2 yields its table name, then "7", then "2", then the ticks.
    /// Adding, removing, moving or modifying any sibling therefore changes the result.
    /// </summary>
    private static string PlannedOrderFingerprint(
        IEnumerable<DBObjectBase> items)
    {
        return
            HashFingerprint(
                items
                    .OrderBy(item => ((IOrderPosition)item).OrderPosition)
                    .ThenBy(item => item.TableName, StringComparer.Ordinal)
                    .ThenBy(item => item.ID)
                    .Select(item => string.Join(
                        ":",
                        item.TableName,
                        item.ID.ToString(CultureInfo.InvariantCulture),
                        ((IOrderPosition)item).OrderPosition.ToString(CultureInfo.InvariantCulture),
                        item.DateModified.ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture)))
                    .ToArray());
    }

    /// <summary>
    /// The leading "template" or "run" tag keeps the two kinds apart, so a template context and a
    /// run context on the same plan never share input. Only a run context also includes the
    /// TestRun.
    /// </summary>
    private static string PlannedContextFingerprint(PlannedTestUnit item)
    {
        return item.IsTemplateContext
            ? HashFingerprint(["template", ObjectFingerprint(item.TestPlan)])
            : HashFingerprint(["run", ObjectFingerprint(item.TestPlan), ObjectFingerprint(item.TestRun)]);
    }

    /// <summary>
    /// A case with no parent unit gets the fixed string "missing-context", which is not passed
    /// through HashFingerprint.
    /// </summary>
    private static string PlannedContextFingerprint(PlannedTestCase item)
    {
        return item.PlannedTestUnit is not null
            ? PlannedContextFingerprint(item.PlannedTestUnit)
            : "missing-context";
    }

    /// <summary>
    /// Describes a destination for a unit: the plan, the parent (or "template-root" when there is
    /// none) and the current order of the units UnitSiblings returns for that target.
    /// </summary>
    private static string PlannedUnitTargetFingerprint(PlannedTestUnitTarget target)
    {
        return HashFingerprint(
        [
            ObjectFingerprint(target.Plan),
            target.Parent is null ? "template-root" : ObjectFingerprint(target.Parent),
            PlannedUnitOrderFingerprint(PlannedTestContentStructureService.UnitSiblings(target)),
        ]);
    }

    /// <summary>
    /// A case's destination is a unit, so the value covers that unit, its context and the current
    /// order of the cases under it.
    /// </summary>
    private static string PlannedCaseTargetFingerprint(PlannedTestUnit target)
    {
        return HashFingerprint(
        [
            ObjectFingerprint(target),
            PlannedContextFingerprint(target),
            PlannedCaseOrderFingerprint(PlannedTestContentStructureService.CaseSiblings(target)),
        ]);
    }

    /// <summary>
    /// Combines the source's logical content, context and sibling order with the destination's
    /// fingerprint. A change on either side yields a different value.
    /// </summary>
    private static string PlannedUnitStructureFingerprint(
        PlannedTestUnit source,
        PlannedTestUnitTarget target)
    {
        return HashFingerprint(
        [
            PlannedLogicalFingerprint(source),
            PlannedContextFingerprint(source),
            PlannedUnitOrderFingerprint(PlannedTestContentStructureService.UnitSiblings(source)),
            PlannedUnitTargetFingerprint(target),
        ]);
    }

    /// <summary>
    /// Case counterpart of the unit structure fingerprint. The destination side comes from
    /// PlannedCaseTargetFingerprint on the target unit.
    /// </summary>
    private static string PlannedCaseStructureFingerprint(
        PlannedTestCase source,
        PlannedTestUnit target)
    {
        return HashFingerprint(
        [
            PlannedLogicalFingerprint(source),
            PlannedContextFingerprint(source),
            PlannedCaseOrderFingerprint(PlannedTestContentStructureService.CaseSiblings(source)),
            PlannedCaseTargetFingerprint(target),
        ]);
    }

    /// <summary>
    /// Same inputs as the structure fingerprint without a destination part. Edits to the item's
    /// logical objects, its context or its siblings all change it.
    /// </summary>
    private static string PlannedUnitDeleteFingerprint(PlannedTestUnit item)
    {
        return HashFingerprint(
        [
            PlannedLogicalFingerprint(item),
            PlannedContextFingerprint(item),
            PlannedUnitOrderFingerprint(PlannedTestContentStructureService.UnitSiblings(item)),
        ]);
    }

    private static string PlannedCaseDeleteFingerprint(PlannedTestCase item)
    {
        return HashFingerprint(
        [
            PlannedLogicalFingerprint(item),
            PlannedContextFingerprint(item),
            PlannedCaseOrderFingerprint(PlannedTestContentStructureService.CaseSiblings(item)),
        ]);
    }

    /// <summary>
    /// Uses ObjectFingerprint of the item alone rather than the logical set, combined with context
    /// and sibling order.
    /// </summary>
    private static string PlannedUnitReorderFingerprint(PlannedTestUnit item)
    {
        return HashFingerprint(
        [
            ObjectFingerprint(item),
            PlannedContextFingerprint(item),
            PlannedUnitOrderFingerprint(PlannedTestContentStructureService.UnitSiblings(item)),
        ]);
    }

    /// <summary>
    /// Case counterpart of the unit reorder fingerprint, built from the case, its context and the
    /// order of its sibling cases.
    /// </summary>
    private static string PlannedCaseReorderFingerprint(PlannedTestCase item)
    {
        return HashFingerprint(
        [
            ObjectFingerprint(item),
            PlannedContextFingerprint(item),
            PlannedCaseOrderFingerprint(PlannedTestContentStructureService.CaseSiblings(item)),
        ]);
    }

    /// <summary>
    /// Comparison is ordinal, so any character difference, including letter case, raises
    /// PreviewConflict.
    /// </summary>
    private static void EnsurePlannedContentUnchanged(string actual, string expected)
    {
        if (!StringComparer.Ordinal.Equals(actual, expected))
            throw new AiActionException(AiActionErrorCode.PreviewConflict);
    }

    /// <summary>
    /// Picks the plan title for template contexts and the run title otherwise, matching the branch
    /// in PlannedContextFingerprint.
    /// </summary>
    private static string PlannedContextTitle(PlannedTestUnit item)
    {
        return item.IsTemplateContext
            ? DisplayTitle(item.TestPlan)
            : DisplayTitle(item.TestRun);
    }

    /// <summary>
    /// Returns an empty title when the case has no parent unit.
    /// </summary>
    private static string PlannedContextTitle(PlannedTestCase item)
    {
        return item.PlannedTestUnit is not null
            ? PlannedContextTitle(item.PlannedTestUnit)
            : string.Empty;
    }

    /// <summary>
    /// Falls back to the plan's title when the target has no parent.
    /// </summary>
    private static string PlannedTargetTitle(PlannedTestUnitTarget target)
    {
        return target.Parent is not null
            ? DisplayTitle(target.Parent)
            : DisplayTitle(target.Plan);
    }

    /// <summary>
    /// Copies each impact count under a fixed camel-case key for the preview JSON.
    /// </summary>
    private static JObject PlannedImpactJson(PlannedTestContentImpact impact)
    {
        return new JObject
        {
            ["plannedTestUnits"] = impact.UnitCount,
            ["plannedTestCases"] = impact.CaseCount,
            ["variants"] = impact.VariantCount,
            ["resultItems"] = impact.ResultItemCount,
            ["resultDetails"] = impact.ResultDetailCount,
            ["quickRows"] = impact.QuickRowCount,
            ["quickCells"] = impact.QuickCellCount,
            ["attachments"] = impact.AttachmentCount,
            ["bugReferences"] = impact.BugReferenceCount,
        };
    }

    /// <summary>
    /// The title, target and direction validation codes all collapse to ValidationFailed. Any code
    /// not listed, success codes included, becomes ActionExecutionFailed. The method throws on
    /// every path.
    /// </summary>
    private static void ThrowForPlannedContentCode(
        PlannedTestContentCode code)
    {
        AiActionErrorCode error = code switch
        {
            PlannedTestContentCode.Denied => AiActionErrorCode.CapabilityDenied,
            PlannedTestContentCode.TargetNotFound => AiActionErrorCode.ActionTargetNotFound,
            PlannedTestContentCode.InvalidTarget => AiActionErrorCode.ValidationFailed,
            PlannedTestContentCode.TitleRequired => AiActionErrorCode.ValidationFailed,
            PlannedTestContentCode.TitleTooLong => AiActionErrorCode.ValidationFailed,
            PlannedTestContentCode.InvalidDirection => AiActionErrorCode.ValidationFailed,
            _ => AiActionErrorCode.ActionExecutionFailed,
        };
        throw new AiActionException(error);
    }

    /// <summary>
    /// Checks the arguments, resolves the unit in the project and reads the title. The permission
    /// check comes before any draft is stored, so a denied user never gets a preview handle.
    /// </summary>
    private AiActionPreviewHandle PreparePlannedUnitUpdate(
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments)
    {
        EnsureProperties(arguments, "itemId", "title");
        PlannedTestUnit item = ResolvePlannedUnit(project, ReadItemId(arguments));
        string title = ReadPlannedTitle(arguments);
        if (!PlannedContentStructureService.CanUpdate(project, user, item))
            throw new AiActionException(AiActionErrorCode.CapabilityDenied);
        return PreparePlannedContentUpdate(
            actor,
            key,
            "project.planned-test-unit.update",
            PlannedTestUnitEntityType,
            item,
            title,
            AiActionLocalization.PreviewUpdatePlannedTestUnit(
                DisplayPlainTitle(item),
                PlannedContextTitle(item)));
    }

    /// <summary>
    /// Same sequence as the unit update, applied to a planned test case.
    /// </summary>
    private AiActionPreviewHandle PreparePlannedCaseUpdate(
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments)
    {
        EnsureProperties(arguments, "itemId", "title");
        PlannedTestCase item = ResolvePlannedCase(project, ReadItemId(arguments));
        string title = ReadPlannedTitle(arguments);
        if (!PlannedContentStructureService.CanUpdate(project, user, item))
            throw new AiActionException(AiActionErrorCode.CapabilityDenied);
        return PreparePlannedContentUpdate(
            actor,
            key,
            "project.planned-test-case.update",
            PlannedTestCaseEntityType,
            item,
            title,
            AiActionLocalization.PreviewUpdatePlannedTestCase(
                DisplayPlainTitle(item),
                PlannedContextTitle(item)));
    }

    /// <summary>
    /// The change list holds at most one entry. Renaming "Login" to "Log in" records one title
    /// change with affectedObjectCount 1. Submitting "Login" again records none, and the count is
    /// 0. The comparison is ordinal, so a change in letter case alone still counts. The draft keeps
    /// the normalized itemId and title for the commit step, along with the item's ObjectFingerprint
    /// taken at preview time.
    /// </summary>
    private AiActionPreviewHandle PreparePlannedContentUpdate(
        AiActionActorBinding actor,
        string key,
        string capabilityId,
        string entityType,
        DBObjectBase item,
        string title,
        string summary)
    {
        string previousTitle = DisplayPlainTitle(item);
        JArray changes = [];
        if (!StringComparer.Ordinal.Equals(previousTitle, title))
        {
            changes.Add(
                new JObject
                {
                    ["field"] = "title",
                    ["before"] = previousTitle,
                    ["after"] = title,
                });
        }
        var draft = new AiActionPreviewDraft(
            actor,
            capabilityId,
            key,
            new JObject
            {
                ["itemId"] = item.ID,
                ["title"] = title,
            },
            ObjectFingerprint(item),
            new JObject
            {
                ["summary"] = summary,
                ["operation"] = "update",
                ["entityType"] = entityType,
                ["itemId"] = item.ID,
                ["title"] = previousTitle,
                ["changes"] = changes,
                ["affectedObjectCount"] = changes.Count > 0 ? 1 : 0,
                ["riskClass"] = AiActionRiskClass.Mutate.ToString(),
                ["requiresExplicitCommit"] = true,
            },
            PreviewLifetime);
        return _previewStore.Prepare(draft);
    }

    /// <summary>
    /// The item is resolved again from the stored itemId rather than carried over from the preview.
    /// EnsureTargetUnchanged runs before Update, so the write is only reached after the fingerprint
    /// check. The null-forgiving operator only silences the compiler, so a missing key still fails
    /// at run time.
    /// </summary>
    private static JObject CommitPlannedUnitUpdate(
        Project project,
        User user,
        AiActionPreviewDraft draft)
    {
        PlannedTestUnit item = ResolvePlannedUnit(
            project,
            draft.Arguments["itemId"]!.Value<int>());
        EnsureTargetUnchanged(item, draft.TargetFingerprint);
        var result = PlannedContentStructureService.Update(
            project,
            user,
            item,
            draft.Arguments["title"]!.Value<string>());
        return CompletePlannedContentUpdate(
            result,
            PlannedTestUnitEntityType,
            PlannedTestUnitEntityType,
            AiActionLocalization.UpdatedPlannedTestUnit);
    }

    /// <summary>
    /// Case counterpart of CommitPlannedUnitUpdate, with the same resolve, check and update order.
    /// </summary>
    private static JObject CommitPlannedCaseUpdate(
        Project project,
        User user,
        AiActionPreviewDraft draft)
    {
        PlannedTestCase item = ResolvePlannedCase(
            project,
            draft.Arguments["itemId"]!.Value<int>());
        EnsureTargetUnchanged(item, draft.TargetFingerprint);
        var result = PlannedContentStructureService.Update(
            project,
            user,
            item,
            draft.Arguments["title"]!.Value<string>());
        return CompletePlannedContentUpdate(
            result,
            PlannedTestCaseEntityType,
            PlannedTestCaseEntityType,
            AiActionLocalization.UpdatedPlannedTestCase);
    }

    /// <summary>
    /// Updated and NoChange both count as success. Any other code, or a missing item, goes to
    /// ThrowForPlannedContentCode, which always throws, so result.Item is non-null below. "changed"
    /// reports WasChanged, so a NoChange result still returns the item with the flag taken from the
    /// result. "objectVersion" is the item's fingerprint after the update.
    /// </summary>
    private static JObject CompletePlannedContentUpdate<T>(
        PlannedTestContentResult<T> result,
        string entityType,
        string itemKind,
        Func<string, string> message)
        where T : DBObjectBase
    {
        if (result.Code
            is not PlannedTestContentCode.Updated
                and not PlannedTestContentCode.NoChange
            || result.Item is null)
        {
            ThrowForPlannedContentCode(result.Code);
        }

        return new JObject
        {
            ["message"] = message(DisplayPlainTitle(result.Item)),
            ["entityType"] = entityType,
            ["itemId"] = result.Item.ID,
            ["title"] = DisplayPlainTitle(result.Item),
            ["changed"] = result.WasChanged,
            ["url"] = TestPlanningUrl(itemKind, result.Item.ID),
            ["objectVersion"] = ObjectFingerprint(result.Item),
        };
    }

    /// <summary>
    /// Reads the request and lets PlannedLibraryAddService validate it and compute the target and
    /// impact. A preview is stored only when the code is Prepared and both Target and Impact are
    /// present.
    /// </summary>
    private AiActionPreviewHandle PreparePlannedTestContentAddFromLibrary(
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments)
    {
        PlannedTestLibraryAddRequest request = ReadPlannedLibraryAddRequest(arguments);
        PlannedTestLibraryAddPreparation prepared =
            PlannedLibraryAddService.Prepare(project, user, request);
        if (prepared.Code != PlannedTestLibraryAddCode.Prepared
            || prepared.Target is null
            || prepared.Impact is null)
        {
            ThrowForPlannedLibraryAddCode(prepared.Code);
        }

        PlannedTestLibraryTarget target = prepared.Target;
        PlannedTestLibraryAddImpact impact = prepared.Impact;
        // The draft stores arguments rebuilt from the parsed request, not the raw input JSON.
        JObject normalizedArguments = PlannedLibraryArguments(request);
        // affectedObjectCount adds units, matching cases and matching variants: 2 units, 5 cases
        // and 8 variants give 15. Selected counts are reported separately and are not summed. The
        // executionSemantics text warns consumers that validation covers everything up front, but
        // the copy itself may stop partway.
        var proposed = new JObject
        {
            ["summary"] = AiActionLocalization.PreviewAddPlannedTestContentFromLibrary(
                target.Title,
                impact.UnitCount,
                impact.MatchingCaseCount,
                impact.MatchingVariantCount,
                impact.FilteredOutCaseCount),
            ["operation"] = "add-from-library",
            ["entityType"] = "planned-test-content",
            ["itemId"] = target.Id,
            ["itemKind"] = target.Kind,
            ["title"] = target.Title,
            ["contextKind"] = target.ContextKind,
            ["selectionMode"] = request.SelectionMode,
            ["keepTreeStructure"] = request.KeepTreeStructure,
            ["impact"] = new JObject
            {
                ["unitCount"] = impact.UnitCount,
                ["selectedCaseCount"] = impact.CaseCount,
                ["matchingCaseCount"] = impact.MatchingCaseCount,
                ["filteredOutCaseCount"] = impact.FilteredOutCaseCount,
                ["selectedVariantCount"] = impact.SelectedVariantCount,
                ["matchingVariantCount"] = impact.MatchingVariantCount,
            },
            ["affectedObjectCount"] =
                impact.UnitCount + impact.MatchingCaseCount + impact.MatchingVariantCount,
            ["executionSemantics"] =
                "validate-all-before-copy; legacy-domain-copy-may-be-partial-on-runtime-failure",
            ["riskClass"] = AiActionRiskClass.BoundedExternalWrite.ToString(),
            ["requiresExplicitCommit"] = true,
        };
        // The draft's fingerprint comes from PlannedLibraryFingerprint over the whole preparation
        // result rather than from a single object.
        return _previewStore.Prepare(
            new AiActionPreviewDraft(
                actor,
                "project.planned-test-content.add-from-library",
                key,
                normalizedArguments,
                PlannedLibraryFingerprint(prepared),
                proposed,
                PreviewLifetime));
    }
}
