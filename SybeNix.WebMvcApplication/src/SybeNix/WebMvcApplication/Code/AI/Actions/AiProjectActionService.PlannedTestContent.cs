/*
 * Handles the AI actions that change planned test units, planned test cases and their variants,
 * each in two steps: prepare, then commit. Prepare checks and reads the caller's JSON arguments,
 * resolves the target inside the project and checks the user's permission. It then stores a
 * preview draft that holds normalized arguments and a fingerprint of the target. Commit works only
 * from that stored draft: it resolves the target again, recomputes the same kind of fingerprint
 * and compares it with the stored one, then calls PlannedContentStructureService and turns its
 * result code into result JSON or an AiActionException.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

namespace SybeNix.WebMvcApplication.Code.AI.Actions
{
  public sealed partial class AiProjectActionService
  {

    #region Test planning: Content

    /// <summary>
    /// Returns true for exactly the fourteen capability ids that both PreparePlannedTestContent and
    /// CommitPlannedTestContent dispatch. An id added here but not to both switches would reach
    /// their default branch and throw ProgramError.
    /// </summary>
    private static bool IsPlannedTestContentWrite(string id) {
      switch (id) {
        case "project.planned-test-unit.update":
        case "project.planned-test-unit.delete":
        case "project.planned-test-case.update":
        case "project.planned-test-case.delete":
        case "project.planned-test-unit.copy":
        case "project.planned-test-unit.move":
        case "project.planned-test-case.copy":
        case "project.planned-test-case.move":
        case "project.planned-test-unit.reorder":
        case "project.planned-test-case.reorder":
        case "project.planned-test-content.add-from-library":
        case "project.planned-test-case.synchronize-from-library":
        case "project.planned-test-case-variant.texts.update":
        case "project.planned-test-case-variant.quick-rows.replace":
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Sends each capability id to its prepare method; all of them share the same argument list.
    /// Any id not listed throws ProgramError.
    /// </summary>
    private AiActionPreviewHandle PreparePlannedTestContent(
      string id, Project project, User user, AiActionActorBinding actor, string key, JObject arguments) {
      switch (id) {
        case "project.planned-test-unit.update":
          return PreparePlannedUnitUpdate(project, user, actor, key, arguments);
        case "project.planned-test-unit.copy":
          return PreparePlannedUnitCopy(project, user, actor, key, arguments);
        case "project.planned-test-unit.move":
          return PreparePlannedUnitMove(project, user, actor, key, arguments);
        case "project.planned-test-unit.reorder":
          return PreparePlannedUnitReorder(project, user, actor, key, arguments);
        case "project.planned-test-unit.delete":
          return PreparePlannedUnitDelete(project, user, actor, key, arguments);
        case "project.planned-test-case.update":
          return PreparePlannedCaseUpdate(project, user, actor, key, arguments);
        case "project.planned-test-case.copy":
          return PreparePlannedCaseCopy(project, user, actor, key, arguments);
        case "project.planned-test-case.move":
          return PreparePlannedCaseMove(project, user, actor, key, arguments);
        case "project.planned-test-case.reorder":
          return PreparePlannedCaseReorder(project, user, actor, key, arguments);
        case "project.planned-test-case.delete":
          return PreparePlannedCaseDelete(project, user, actor, key, arguments);
        case "project.planned-test-content.add-from-library":
          return PreparePlannedTestContentAddFromLibrary(project, user, actor, key, arguments);
        case "project.planned-test-case.synchronize-from-library":
          return PreparePlannedTestCaseSynchronization(project, user, actor, key, arguments);
        case "project.planned-test-case-variant.texts.update":
          return PreparePlannedVariantTextsUpdate(project, user, actor, key, arguments);
        case "project.planned-test-case-variant.quick-rows.replace":
          return PreparePlannedVariantQuickRowsReplace(project, user, actor, key, arguments);
        default:
          throw new AiActionException(AiActionErrorCode.ProgramError);
      }
    }

    /// <summary>
    /// Static, and takes the stored draft instead of raw arguments, so each commit handler reads
    /// the values saved at prepare time.
    /// </summary>
    private static JObject CommitPlannedTestContent(
      string id, Project project, User user, AiActionPreviewDraft draft) {
      switch (id) {
        case "project.planned-test-unit.update":
          return CommitPlannedUnitUpdate(project, user, draft);
        case "project.planned-test-unit.copy":
          return CommitPlannedUnitCopy(project, user, draft);
        case "project.planned-test-unit.move":
          return CommitPlannedUnitMove(project, user, draft);
        case "project.planned-test-unit.reorder":
          return CommitPlannedUnitReorder(project, user, draft);
        case "project.planned-test-unit.delete":
          return CommitPlannedUnitDelete(project, user, draft);
        case "project.planned-test-case.update":
          return CommitPlannedCaseUpdate(project, user, draft);
        case "project.planned-test-case.copy":
          return CommitPlannedCaseCopy(project, user, draft);
        case "project.planned-test-case.move":
          return CommitPlannedCaseMove(project, user, draft);
        case "project.planned-test-case.reorder":
          return CommitPlannedCaseReorder(project, user, draft);
        case "project.planned-test-case.delete":
          return CommitPlannedCaseDelete(project, user, draft);
        case "project.planned-test-content.add-from-library":
          return CommitPlannedTestContentAddFromLibrary(project, user, draft);
        case "project.planned-test-case.synchronize-from-library":
          return CommitPlannedTestCaseSynchronization(project, user, draft);
        case "project.planned-test-case-variant.texts.update":
          return CommitPlannedVariantTextsUpdate(project, user, draft);
        case "project.planned-test-case-variant.quick-rows.replace":
          return CommitPlannedVariantQuickRowsReplace(project, user, draft);
        default:
          throw new AiActionException(AiActionErrorCode.ProgramError);
      }
    }

    /// <summary>
    /// Checks run in a fixed order: required properties first, then the item is resolved
    /// (TargetChanged if missing), then the direction is parsed (InvalidArguments), then
    /// permission, and only then are positions computed.
    /// </summary>
    private AiActionPreviewHandle PreparePlannedUnitReorder(
      Project project, User user, AiActionActorBinding actor, string key, JObject arguments) {
      EnsureProperties(arguments, "itemId", "direction");
      PlannedTestUnit unit = ResolvePlannedUnit(project, ReadItemId(arguments));
      TestPlanningReorderDirection direction = ReadPlannedContentDirection(arguments);
      if (!PlannedContentStructureService.CanReorder(project, user, unit))
        throw new AiActionException(AiActionErrorCode.PermissionDenied);
      // Positions are zero-based; the preview summary adds one to each, so current 0 with target 1
      // is shown as moving from 1 to 2.
      int current = PlannedTestContentStructureService.GetPosition(unit);
      // The sibling count is passed so the target position is worked out against the unit's own
      // sibling list.
      int target = TestPlanningStructureService.GetTargetPosition(
        current, PlannedTestContentStructureService.UnitSiblings(unit).Count, direction);
      return PreparePlannedContentReorder(actor, key, "project.planned-test-unit.reorder",
        PlannedTestUnitEntityType, unit, current, target, direction,
        PlannedUnitReorderFingerprint(unit),
        AiActionLocalization.PreviewReorderPlannedTestUnit(DisplayTitle(unit), current + 1, target + 1));
    }

    /// <summary>
    /// Same flow as the unit reorder, but sibling count and position come from the case's siblings.
    /// </summary>
    private AiActionPreviewHandle PreparePlannedCaseReorder(
      Project project, User user, AiActionActorBinding actor, string key, JObject arguments) {
      EnsureProperties(arguments, "itemId", "direction");
      PlannedTestCase plannedCase = ResolvePlannedCase(project, ReadItemId(arguments));
      TestPlanningReorderDirection direction = ReadPlannedContentDirection(arguments);
      if (!PlannedContentStructureService.CanReorder(project, user, plannedCase))
        throw new AiActionException(AiActionErrorCode.PermissionDenied);
      int current = PlannedTestContentStructureService.GetPosition(plannedCase);
      int target = TestPlanningStructureService.GetTargetPosition(
        current, PlannedTestContentStructureService.CaseSiblings(plannedCase).Count, direction);
      return PreparePlannedContentReorder(actor, key, "project.planned-test-case.reorder",
        PlannedTestCaseEntityType, plannedCase, current, target, direction,
        PlannedCaseReorderFingerprint(plannedCase),
        AiActionLocalization.PreviewReorderPlannedTestCase(DisplayTitle(plannedCase), current + 1, target + 1));
    }

    /// <summary>
    /// The stored arguments are rebuilt from item.ID and the parsed direction instead of copying
    /// the caller's JSON, so commit sees only normalized values. Commit later recomputes the
    /// fingerprint passed here and compares it with draft.TargetFingerprint.
    /// </summary>
    private AiActionPreviewHandle PreparePlannedContentReorder(
      AiActionActorBinding actor, string key, string capabilityId, string entityType,
      DBObjectBase item, int current, int target, TestPlanningReorderDirection direction,
      string fingerprint, string summary) {
      return _previewStore.Prepare(new AiActionPreviewDraft(
        actor, capabilityId, key, TestPlanningReorderArguments(item.ID, direction), fingerprint,
        CreateReorderPreview(entityType, item.ID, DisplayTitle(item), current, target, summary),
        PreviewLifetime));
    }

    /// <summary>
    /// Delete preview for a unit; the summary shows how many objects are affected and the title of
    /// the context the unit sits in.
    /// </summary>
    private AiActionPreviewHandle PreparePlannedUnitDelete(
      Project project, User user, AiActionActorBinding actor, string key, JObject arguments) {
      EnsureProperties(arguments, "itemId");
      PlannedTestUnit unit = ResolvePlannedUnit(project, ReadItemId(arguments));
      if (!PlannedContentStructureService.CanDelete(project, user, unit))
        throw new AiActionException(AiActionErrorCode.PermissionDenied);
      // The impact is computed only here, for the preview. Commit does not recompute it and relies
      // on the fingerprint check to reject a unit that changed in the meantime.
      PlannedTestContentImpact impact = PlannedTestContentStructureService.GetImpact(unit);
      return PreparePlannedContentDelete(actor, key, "project.planned-test-unit.delete",
        PlannedTestUnitEntityType, unit, impact, PlannedUnitDeleteFingerprint(unit),
        AiActionLocalization.PreviewDeletePlannedTestUnit(
          DisplayTitle(unit), impact.AffectedObjectCount, PlannedContextTitle(unit)));
    }

    private AiActionPreviewHandle PreparePlannedCaseDelete(
      Project project, User user, AiActionActorBinding actor, string key, JObject arguments) {
      EnsureProperties(arguments, "itemId");
      PlannedTestCase plannedCase = ResolvePlannedCase(project, ReadItemId(arguments));
      if (!PlannedContentStructureService.CanDelete(project, user, plannedCase))
        throw new AiActionException(AiActionErrorCode.PermissionDenied);
      PlannedTestContentImpact impact = PlannedTestContentStructureService.GetImpact(plannedCase);
      return PreparePlannedContentDelete(actor, key, "project.planned-test-case.delete",
        PlannedTestCaseEntityType, plannedCase, impact, PlannedCaseDeleteFingerprint(plannedCase),
        AiActionLocalization.PreviewDeletePlannedTestCase(
          DisplayTitle(plannedCase), impact.AffectedObjectCount, PlannedContextTitle(plannedCase)));
    }

    /// <summary>
    /// Builds the standard delete preview, then attaches the full impact JSON under "impact". The
    /// stored arguments hold only the item id.
    /// </summary>
    private AiActionPreviewHandle PreparePlannedContentDelete(
      AiActionActorBinding actor, string key, string capabilityId, string entityType,
      DBObjectBase item, PlannedTestContentImpact impact, string fingerprint, string summary) {
      JObject targetPreview = CreateDeletePreview(
        entityType, item.ID, DisplayTitle(item), impact.AffectedObjectCount, summary);
      targetPreview["impact"] = PlannedImpactJson(impact);
      return _previewStore.Prepare(new AiActionPreviewDraft(
        actor, capabilityId, key, CreateItemArguments(item.ID), fingerprint, targetPreview, PreviewLifetime));
    }

    /// <summary>
    /// Resolves the unit again from the stored id and rejects the commit if its reorder fingerprint
    /// no longer matches the one saved at prepare time.
    /// </summary>
    private static JObject CommitPlannedUnitReorder(
      Project project, User user, AiActionPreviewDraft draft) {
      PlannedTestUnit unit = ResolvePlannedUnit(project, draft.Arguments["itemId"].Value<int>());
      EnsurePlannedContentUnchanged(PlannedUnitReorderFingerprint(unit), draft.TargetFingerprint);
      PlannedTestContentResult<PlannedTestUnit> result = PlannedContentStructureService.Reorder(
        project, user, unit, ReadPlannedContentDirection(draft.Arguments));
      // GetPosition is evaluated after Reorder has run, so the reported one-based position is the
      // unit's new place.
      return CompletePlannedContentReorder(result, PlannedTestUnitEntityType, PlannedTestUnitEntityType,
        PlannedTestContentStructureService.GetPosition(unit) + 1,
        AiActionLocalization.ReorderedPlannedTestUnit);
    }

    private static JObject CommitPlannedCaseReorder(
      Project project, User user, AiActionPreviewDraft draft) {
      PlannedTestCase plannedCase = ResolvePlannedCase(project, draft.Arguments["itemId"].Value<int>());
      EnsurePlannedContentUnchanged(PlannedCaseReorderFingerprint(plannedCase), draft.TargetFingerprint);
      PlannedTestContentResult<PlannedTestCase> result = PlannedContentStructureService.Reorder(
        project, user, plannedCase, ReadPlannedContentDirection(draft.Arguments));
      return CompletePlannedContentReorder(result, PlannedTestCaseEntityType, PlannedTestCaseEntityType,
        PlannedTestContentStructureService.GetPosition(plannedCase) + 1,
        AiActionLocalization.ReorderedPlannedTestCase);
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this throws when the code is neither Changed nor
    /// Unchanged, or when no item came back. The "unchanged" flag in the result is true only for an
    /// Unchanged code.
    /// </summary>
    private static JObject CompletePlannedContentReorder<T>(
      PlannedTestContentResult<T> result, string entityType, string itemKind,
      int position, Func<string, int, string> message) where T : DBObjectBase {
      if (result.Code != PlannedTestContentCode.Changed && result.Code != PlannedTestContentCode.Unchanged
        || result.Item == null)
        ThrowForPlannedContentCode(result.Code);
      return CreateReorderResult(entityType, result.Item, position,
        message(DisplayPlainTitle(result.Item), position),
        TestPlanningUrl(itemKind, result.Item.ID),
        result.Code == PlannedTestContentCode.Unchanged);
    }

    /// <summary>
    /// Delete commit for a unit. It resolves the unit and checks its delete fingerprint before
    /// deleting.
    /// </summary>
    private static JObject CommitPlannedUnitDelete(
      Project project, User user, AiActionPreviewDraft draft) {
      PlannedTestUnit unit = ResolvePlannedUnit(project, draft.Arguments["itemId"].Value<int>());
      EnsurePlannedContentUnchanged(PlannedUnitDeleteFingerprint(unit), draft.TargetFingerprint);
      // The id and title are captured before Delete so the result can still name the removed unit.
      int id = unit.ID;
      string title = DisplayPlainTitle(unit);
      PlannedTestContentResult<PlannedTestUnit> result = PlannedContentStructureService.Delete(project, user, unit);
      // Unlike reorder, only Changed counts as success; Unchanged or any other code goes to
      // ThrowForPlannedContentCode.
      if (result.Code != PlannedTestContentCode.Changed)
        ThrowForPlannedContentCode(result.Code);
      return CreateDeleteResult(PlannedTestUnitEntityType, id, title,
        AiActionLocalization.DeletedPlannedTestUnit(title));
    }

    /// <summary>
    /// Same flow as the unit delete: check the fingerprint, capture id and title, accept only
    /// Changed.
    /// </summary>
    private static JObject CommitPlannedCaseDelete(
      Project project, User user, AiActionPreviewDraft draft) {
      PlannedTestCase plannedCase = ResolvePlannedCase(project, draft.Arguments["itemId"].Value<int>());
      EnsurePlannedContentUnchanged(PlannedCaseDeleteFingerprint(plannedCase), draft.TargetFingerprint);
      int id = plannedCase.ID;
      string title = DisplayPlainTitle(plannedCase);
      PlannedTestContentResult<PlannedTestCase> result = PlannedContentStructureService.Delete(project, user, plannedCase);
      if (result.Code != PlannedTestContentCode.Changed)
        ThrowForPlannedContentCode(result.Code);
      return CreateDeleteResult(PlannedTestCaseEntityType, id, title,
        AiActionLocalization.DeletedPlannedTestCase(title));
    }

    /// <summary>
    /// Copy and move of a case share this path, and the copy flag picks the service call and the
    /// message. The fingerprint covers both the case and the target unit, so a change to either one
    /// rejects the commit.
    /// </summary>
    private static JObject CommitPlannedCaseParentChange(
      Project project, User user, AiActionPreviewDraft draft, bool copy) {
      PlannedTestCase plannedCase = ResolvePlannedCase(project, draft.Arguments["itemId"].Value<int>());
      PlannedTestUnit targetUnit = ReadPlannedCaseTarget(project, draft.Arguments);
      EnsurePlannedContentUnchanged(PlannedCaseStructureFingerprint(plannedCase, targetUnit), draft.TargetFingerprint);
      PlannedTestContentResult<PlannedTestCase> result = copy
        ? PlannedContentStructureService.Copy(project, user, plannedCase, targetUnit)
        : PlannedContentStructureService.Move(project, user, plannedCase, targetUnit);
      // The cast gives the conditional expression one delegate type for both method groups.
      return CompletePlannedParentChange(result, PlannedTestCaseEntityType, PlannedTestCaseEntityType,
        targetUnit.ID,
        copy ? (Func<string, string>)AiActionLocalization.CopiedPlannedTestCase : AiActionLocalization.MovedPlannedTestCase);
    }

    /// <summary>
    /// Accepts Changed or Unchanged with a non-null item, as for reorder. itemId, title, url and
    /// objectVersion all come from result.Item rather than from the item passed to the service, and
    /// parentId is echoed from the caller.
    /// </summary>
    private static JObject CompletePlannedParentChange<T>(
      PlannedTestContentResult<T> result, string entityType, string itemKind,
      int parentId, Func<string, string> message) where T : DBObjectBase {
      if (result.Code != PlannedTestContentCode.Changed && result.Code != PlannedTestContentCode.Unchanged
        || result.Item == null)
        ThrowForPlannedContentCode(result.Code);
      return new JObject {
        ["message"] = message(DisplayPlainTitle(result.Item)),
        ["entityType"] = entityType,
        ["itemId"] = result.Item.ID,
        ["title"] = DisplayPlainTitle(result.Item),
        ["parentId"] = parentId,
        ["url"] = TestPlanningUrl(itemKind, result.Item.ID),
        ["unchanged"] = result.Code == PlannedTestContentCode.Unchanged,
        ["objectVersion"] = ObjectFingerprint(result.Item)
      };
    }

    #endregion

    #region Shared target and argument validation

    /// <summary>
    /// The service returns null for a unit not found in the project; that becomes TargetChanged, in
    /// prepare as well as in commit.
    /// </summary>
    private static PlannedTestUnit ResolvePlannedUnit(Project project, int id) {
      return PlannedContentStructureService.ResolveUnit(project, id)
        ?? throw new AiActionException(AiActionErrorCode.TargetChanged);
    }

    private static PlannedTestCase ResolvePlannedCase(Project project, int id) {
      return PlannedContentStructureService.ResolveCase(project, id)
        ?? throw new AiActionException(AiActionErrorCode.TargetChanged);
    }

    /// <summary>
    /// A parentKind that is missing or not a JSON string becomes null and is passed on unchanged,
    /// so the service decides what to do with it. A bad parentId throws InvalidArguments before
    /// resolution; a target that cannot be resolved gives TargetChanged.
    /// </summary>
    private static PlannedTestUnitTarget ReadPlannedUnitTarget(Project project, JObject arguments) {
      string kind = arguments["parentKind"] != null && arguments["parentKind"].Type == JTokenType.String
        ? arguments["parentKind"].Value<string>() : null;
      int parentId = ReadPositiveId(arguments, "parentId");
      return PlannedContentStructureService.ResolveUnitTarget(project, kind, parentId)
        ?? throw new AiActionException(AiActionErrorCode.TargetChanged);
    }

    /// <summary>
    /// A case can only be placed under a unit: parentKind must equal PlannedTestUnitEntityType
    /// exactly (ordinal, case-sensitive), or InvalidArguments is thrown. A missing unit then gives
    /// TargetChanged.
    /// </summary>
    private static PlannedTestUnit ReadPlannedCaseTarget(Project project, JObject arguments) {
      string kind = arguments["parentKind"] != null && arguments["parentKind"].Type == JTokenType.String
        ? arguments["parentKind"].Value<string>() : null;
      if (!string.Equals(kind, PlannedTestUnitEntityType, StringComparison.Ordinal))
        throw new AiActionException(AiActionErrorCode.InvalidArguments);
      return ResolvePlannedUnit(project, ReadPositiveId(arguments, "parentId"));
    }

    /// <summary>
    /// The token must be a JSON integer; a string such as "5" is rejected. It is parsed as long
    /// first so that 0, -1 and 3000000000 all fail the range check with InvalidArguments before
    /// Value&lt;int&gt; is called. An integer too large for long fails TryParse and is rejected the
    /// same way.
    /// </summary>
    private static int ReadPositiveId(JObject arguments, string name) {
      var token = arguments[name];
      if (token == null || token.Type != JTokenType.Integer || !long.TryParse(token.ToString(), out var id) || id <= 0L
        || id > int.MaxValue) {
        throw new AiActionException(AiActionErrorCode.InvalidArguments);
      }
      return token.Value<int>();
    }

    /// <summary>
    /// A title that is missing or not a string is passed to ValidateTitle as null. Only the Changed
    /// code counts as valid, and the normalized title is returned, not the raw input.
    /// </summary>
    private static string ReadPlannedTitle(JObject arguments) {
      string title = arguments["title"] != null && arguments["title"].Type == JTokenType.String
        ? arguments["title"].Value<string>() : null;
      if (PlannedTestContentStructureService.ValidateTitle(title, out string normalized)
        != PlannedTestContentCode.Changed)
        throw new AiActionException(AiActionErrorCode.InvalidArguments);
      return normalized;
    }

    /// <summary>
    /// The direction must be a JSON string that TryParseDirection accepts; anything else, including
    /// a missing value, throws InvalidArguments.
    /// </summary>
    private static TestPlanningReorderDirection ReadPlannedContentDirection(JObject arguments) {
      string raw = arguments["direction"] != null && arguments["direction"].Type == JTokenType.String
        ? arguments["direction"].Value<string>() : null;
      if (!TestPlanningStructureService.TryParseDirection(raw, out TestPlanningReorderDirection direction))
        throw new AiActionException(AiActionErrorCode.InvalidArguments);
      return direction;
    }

    /// <summary>
    /// Builds stored arguments with the same keys that ReadPlannedCaseTarget and
    /// ReadPlannedUnitTarget read back, so a draft built here can be read again at commit.
    /// </summary>
    private static JObject PlannedParentArguments(int itemId, string parentKind, int parentId) {
      return new JObject { ["itemId"] = itemId, ["parentKind"] = parentKind, ["parentId"] = parentId };
    }

    #endregion

  }
}
