/*
 * Runs the preview-then-commit flow for defect actions: unlinking a defect link, creating an
 * external defect, adding a comment to one, and refreshing its status. Each prepare method
 * validates the JSON arguments, asks the defect service for a plan, and turns non-success codes
 * into AiActionException. It then stores a draft in `_previewStore` holding normalized arguments,
 * a target fingerprint and a preview object. Each commit method re-reads the draft's arguments and
 * repeats the validation call. It compares the new fingerprint with `draft.TargetFingerprint`
 * before making the real change, then describes the result as JSON. The two capability switches
 * route requests to these methods.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Controllers;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
 /// <summary>
 /// Builds the unlink preview. The stored arguments are rebuilt from the parsed values, so the
 /// draft keeps only `parentKind`, `parentId` and `linkId`, whatever else the caller sent. The
 /// preview marks the action as Destructive, and its fingerprint covers the issue found by the
 /// plan.
 /// </summary>
 private AiActionPreviewHandle PrepareDefectLinkUnlink(
  Project project,
  User user,
  AiActionActorBinding actor,
  string key,
  JObject arguments)
 {
  EnsureProperties(arguments, "parentKind", "parentId", "linkId");
  var (kind, parentId) = ReadDefectLinkOwner(arguments);
  int linkId = ReadPositiveId(arguments, "linkId");
  var plan = ExecuteDefectLinkCall(
   () => DefectLinkService.PrepareUnlink(project, user, kind, parentId, linkId),
   "prepare-unlink");
  ThrowForDefectLinkCode(plan.Code, false);
  var preparedArguments = new JObject
  {
   ["parentKind"] = kind,
   ["parentId"] = parentId,
   ["linkId"] = linkId
  };
  return _previewStore.Prepare(new AiActionPreviewDraft(
   actor,
   "project.defect-link.unlink",
   key,
   preparedArguments,
   DefectLinkService.Fingerprint(
    project, user, kind, parentId, plan.Issue),
   new JObject
   {
    ["summary"] = AiActionLocalization.PreviewUnlinkDefect(
     plan.Issue.DisplayId, plan.Owner.Title),
    ["operation"] = "unlink-defect",
    ["entityType"] = "defect-link",
    ["itemId"] = linkId,
    ["parentKind"] = kind,
    ["title"] = plan.Issue.DisplayId,
    ["changes"] = new JArray(new JObject
    {
     ["field"] = "defect-link",
     ["before"] = plan.Issue.DisplayId,
     ["after"] = AiActionLocalization.DefectLinkRemoved
    }),
    ["affectedObjectCount"] = 1,
    ["riskClass"] = AiActionRiskClass.Destructive.ToString(),
    ["requiresExplicitCommit"] = true,
    ["unchanged"] = false
   },
   PreviewLifetime));
 }

 /// <summary>
 /// Commits a create previewed by PrepareDefectCreate. The draft's arguments come from
 /// `CreateDefectArguments(plan)`, not from raw input. PrepareCreate runs again first and its
 /// fingerprint is checked against the draft, so a target that changed since the preview is
 /// detected before anything is created externally.
 /// </summary>
 private JObject CommitDefectCreate(
  Project project, User user, AiActionPreviewDraft draft)
 {
  var (kind, parentId) = ReadDefectLinkOwner(draft.Arguments);
  var fields = ReadDefectFields(draft.Arguments);
  var attachmentIds = ReadDefectAttachmentIds(draft.Arguments);
  var plan = ExecuteDefectWorkflowCall(
   () => DefectWorkflowService.PrepareCreate(
    project, user, kind, parentId, fields, attachmentIds),
   "validate-create");
  // With `committing: true`, any unmapped failure code becomes StaleTarget rather than
  // ValidationFailed.
  ThrowForDefectWorkflowCode(plan.Code, committing: true);
  EnsureStructureUnchanged(
   DefectWorkflowService.FingerprintCreate(project, user, plan),
   draft.TargetFingerprint);
  // Create gets the same inputs as the validation call, not the plan object. The phase names
  // differ, so log entries show which step failed.
  var result = ExecuteDefectWorkflowCall(
   () => DefectWorkflowService.Create(
    project, user, kind, parentId, fields, attachmentIds),
   "commit-create");
  ThrowForDefectWorkflowCode(result.Code, committing: true);
  return new JObject
  {
   ["message"] = AiActionLocalization.CreatedDefect(
    result.IssueDisplayId,
    result.Owner.Title,
    result.BacklinkWarning,
    result.StatusWarning),
   ["entityType"] = "defect-link",
   ["itemId"] = result.Link.ID,
   ["parentKind"] = result.Owner.Kind,
   ["parentId"] = result.Owner.Object.ID,
   ["title"] = result.IssueDisplayId,
   ["url"] = DefectLinkUrl(project, result.Owner),
   ["changedCount"] = 1,
   ["warning"] = result.BacklinkWarning || result.StatusWarning,
   ["objectVersion"] = DefectLinkService.Fingerprint(
    project, user, kind, parentId, null)
  };
 }

 private JObject CommitDefectComment(
  Project project, User user, AiActionPreviewDraft draft)
 {
  var (kind, parentId) = ReadDefectLinkOwner(draft.Arguments);
  // Cast directly because the draft was written by CreateCommentArguments during preview. The
  // comment and ids are the plan's values, not the caller's raw ones.
  int linkId = (int)draft.Arguments["linkId"]!;
  string comment = (string)draft.Arguments["comment"]!;
  int[] attachmentIds = ReadDefectAttachmentIds(draft.Arguments);
  var plan = ExecuteDefectWorkflowCall(
   () => DefectWorkflowService.PrepareComment(
    project, user, kind, parentId, linkId, comment, attachmentIds),
   "validate-comment");
  ThrowForDefectWorkflowCode(plan.Code, committing: true);
  EnsureStructureUnchanged(
   DefectWorkflowService.FingerprintComment(project, user, plan),
   draft.TargetFingerprint);
  var result = ExecuteDefectWorkflowCall(
   () => DefectWorkflowService.AddComment(
    project, user, kind, parentId, linkId, comment, attachmentIds),
   "commit-comment");
  ThrowForDefectWorkflowCode(result.Code, committing: true);
  return new JObject
  {
   ["message"] = AiActionLocalization.AddedDefectComment(
    result.Link.AlternativeIssueIDIntelligent),
   ["entityType"] = "defect-link",
   ["itemId"] = result.Link.ID,
   ["parentKind"] = result.Owner.Kind,
   ["parentId"] = result.Owner.Object.ID,
   ["title"] = result.Link.AlternativeIssueIDIntelligent,
   ["url"] = DefectLinkUrl(project, result.Owner),
   ["changedCount"] = 1,
   ["objectVersion"] = DefectLinkService.Fingerprint(
    project, user, kind, parentId, null)
  };
 }

 /// <summary>
 /// Refreshes the status of a linked defect. The external state read during validation is passed to
 /// RefreshStatus, and a null state becomes an empty string.
 /// </summary>
 private JObject CommitDefectStatus(
  Project project, User user, AiActionPreviewDraft draft)
 {
  var (kind, parentId) = ReadDefectLinkOwner(draft.Arguments);
  int linkId = (int)draft.Arguments["linkId"]!;
  var plan = ExecuteDefectWorkflowCall(
   () => DefectWorkflowService.PrepareStatusRefresh(
    project, user, kind, parentId, linkId),
   "validate-status");
  ThrowForDefectWorkflowCode(plan.Code, committing: true);
  EnsureStructureUnchanged(
   DefectWorkflowService.FingerprintStatus(project, user, plan),
   draft.TargetFingerprint);
  var result = ExecuteDefectWorkflowCall(
   () => DefectWorkflowService.RefreshStatus(
    project, user, kind, parentId, linkId, plan.ExternalState ?? string.Empty),
   "commit-status");
  ThrowForDefectWorkflowCode(result.Code, committing: true);
  return new JObject
  {
   ["message"] = AiActionLocalization.RefreshedDefectStatus(
    result.Link.AlternativeIssueIDIntelligent,
    result.AfterState, result.Changed),
   ["entityType"] = "defect-link",
   ["itemId"] = result.Link.ID,
   ["parentKind"] = result.Owner.Kind,
   ["parentId"] = result.Owner.Object.ID,
   ["title"] = result.Link.AlternativeIssueIDIntelligent,
   ["url"] = DefectLinkUrl(project, result.Owner),
   ["changedCount"] = result.Changed ? 1 : 0,
   ["unchanged"] = !result.Changed,
   ["objectVersion"] = DefectLinkService.Fingerprint(
    project, user, kind, parentId, null)
  };
 }

 /// <summary>
 /// These three ids must match the switch arms in PrepareDefectWorkflow and CommitDefectWorkflow.
 /// An id missing from either switch falls through to UnsupportedCapability.
 /// </summary>
 private static bool IsDefectWorkflowWrite(string id)
  =>
   id == "project.defect.create"
   || id == "project.defect.comment.add"
   || id == "project.defect.status.refresh";

 private AiActionPreviewHandle PrepareDefectWorkflow(
  string capabilityId, Project project, User user,
  AiActionActorBinding actor, string key, JObject arguments)
 {
  return capabilityId switch
  {
   "project.defect.create"
    => PrepareDefectCreate(project, user, actor, key, arguments),
   "project.defect.comment.add"
    => PrepareDefectComment(project, user, actor, key, arguments),
   "project.defect.status.refresh"
    => PrepareDefectStatus(project, user, actor, key, arguments),
   _ => throw new AiActionException(AiActionErrorCode.UnsupportedCapability)
  };
 }

 private JObject CommitDefectWorkflow(
  string capabilityId, Project project, User user,
  AiActionPreviewDraft draft) =>
  capabilityId switch
  {
   "project.defect.create" => CommitDefectCreate(project, user, draft),
   "project.defect.comment.add" => CommitDefectComment(project, user, draft),
   "project.defect.status.refresh" => CommitDefectStatus(project, user, draft),
   _ => throw new AiActionException(AiActionErrorCode.UnsupportedCapability)
  };

 /// <summary>
 /// Rejects the whole request if the compact JSON of all arguments exceeds
 /// AiStructuredPayloadLimit, if `fields` is not an array, or if it has more than 50 entries. Each
 /// entry must be an object with `key` (limited by AiQuickRowLimit) and `value` (up to 50,000
 /// characters). An empty array gives an empty list, and duplicate keys are not rejected here.
 /// </summary>
 private static IReadOnlyList<DefectFieldValue> ReadDefectFields(JObject arguments)
 {
  if (arguments.ToString(Formatting.None).Length > AiStructuredPayloadLimit
   || arguments["fields"] is not JArray values || values.Count > 50)
   throw new AiActionException(AiActionErrorCode.ValidationFailed);
  return values.Select(token =>
  {
   if (token is not JObject objectValue) throw new AiActionException(
    AiActionErrorCode.ValidationFailed);
   EnsureProperties(objectValue, "key", "value");
   string key = ReadRequiredString(objectValue, "key", AiQuickRowLimit);
   string value = ReadDefectString(objectValue, "value", 50_000);
   return new DefectFieldValue(key, value);
  }).ToArray();
 }

 /// <summary>
 /// Accepts up to 20 ids. Each must be a JSON integer between 1 and int.MaxValue. Parsing the token
 /// text as long first rejects values that do not fit an int: 3000000000 parses but exceeds
 /// int.MaxValue, and a value too big for long fails TryParse. An empty array is allowed.
 /// </summary>
 private static int[] ReadDefectAttachmentIds(JObject arguments)
 {
  if (arguments["attachmentIds"] is not JArray values || values.Count > 20)
   throw new AiActionException(AiActionErrorCode.ValidationFailed);
  int[] result = values.Select(token =>
  {
   if (token.Type != JTokenType.Integer || !long.TryParse(token.ToString(), out var id) || id is <= 0 or > int.MaxValue)
    throw new AiActionException(AiActionErrorCode.ValidationFailed);
   return token.Value<int>();
  }).ToArray();
  // Duplicates are rejected: for [4, 4], Distinct gives 1 element against a length of 2.
  if (result.Distinct().Count() != result.Length)
   throw new AiActionException(AiActionErrorCode.ValidationFailed);
  return result;
 }

 private static string ReadDefectString(
  JObject arguments, string name, int maximumLength)
 {
  // The token must be a JSON string, so a missing, null or numeric value fails. The length limit
  // counts UTF-16 characters.
  var token = arguments[name];
  if (token is not
  { Type: JTokenType.String } || token.Value<string>()!.Length > maximumLength)
   throw new AiActionException(AiActionErrorCode.ValidationFailed);
  return token.Value<string>()!;
 }

 /// <summary>
 /// Maps a service code to an action error. ValidationFailed and DefectNotConfigured become
 /// PreconditionFailed, Denied becomes PermissionDenied, and ExternalIssueChanged becomes
 /// StaleTarget. Any other code depends on the phase: StaleTarget when committing, ValidationFailed
 /// when previewing.
 /// </summary>
 private static void ThrowForDefectWorkflowCode(
  DefectWorkflowCode code, bool committing)
 {
  if (code == DefectWorkflowCode.Success) return;
  throw new AiActionException(code switch
  {
   DefectWorkflowCode.ValidationFailed
    or DefectWorkflowCode.DefectNotConfigured
    => AiActionErrorCode.PreconditionFailed,
   DefectWorkflowCode.Denied => AiActionErrorCode.PermissionDenied,
   DefectWorkflowCode.ExternalIssueChanged => AiActionErrorCode.StaleTarget,
   _ => committing
    ? AiActionErrorCode.StaleTarget
    : AiActionErrorCode.ValidationFailed
  });
 }

 /// <summary>
 /// Wraps every defect service call made by the workflow methods. AiActionException is rethrown
 /// unchanged, so its specific error code is not replaced by ExecutionFailed. Everything else is
 /// logged with the phase name and wrapped as ExecutionFailed.
 /// </summary>
 private T ExecuteDefectWorkflowCall<T>(Func<T> call, string phase)
 {
  try
  {
   return call();
  }
  catch (AiActionException)
  {
   throw;
  }
  catch (DefectExternalIssueCreatedException exception)
  {
   _logger.LogError(exception,
    "External defect {Issue} was created but its local link failed during {Phase}.",
    exception.IssueDisplayId, phase);
   throw new AiActionException(AiActionErrorCode.ExecutionFailed,
    AiActionLocalization.ExternalDefectCreatedButLinkFailed(
     exception.IssueDisplayId), exception);
  }
  catch (Exception exception)
  {
   _logger.LogError(exception, "Defect workflow failed during {Phase}.", phase);
   throw new AiActionException(AiActionErrorCode.ExecutionFailed, exception);
  }
 }

 /// <summary>
 /// Previews creation of an external defect. `itemId` holds the parent's id because no link exists
 /// yet. The preview reports two affected objects and the ExternalIntegration risk class. The
 /// stored arguments are derived from the plan, and CommitDefectCreate reads them back.
 /// </summary>
 private AiActionPreviewHandle PrepareDefectCreate(
  Project project, User user, AiActionActorBinding actor,
  string key, JObject arguments)
 {
  EnsureProperties(arguments,
   "parentKind", "parentId", "fields", "attachmentIds");
  var (kind, parentId) = ReadDefectLinkOwner(arguments);
  var fields = ReadDefectFields(arguments);
  var attachmentIds = ReadDefectAttachmentIds(arguments);
  var plan = ExecuteDefectWorkflowCall(
   () => DefectWorkflowService.PrepareCreate(
    project, user, kind, parentId, fields, attachmentIds),
   "prepare-create");
  ThrowForDefectWorkflowCode(plan.Code, committing: false);
  return _previewStore.Prepare(new AiActionPreviewDraft(
   actor, "project.defect.create", key,
   CreateDefectArguments(plan),
   DefectWorkflowService.FingerprintCreate(project, user, plan),
   new JObject
   {
    ["summary"] = AiActionLocalization.PreviewCreateDefect(
     plan.Owner.Title, plan.Fields.Count, plan.Attachments.Count),
    ["operation"] = "create-defect",
    ["entityType"] = "defect-link",
    ["itemId"] = parentId,
    ["parentKind"] = kind,
    ["title"] = plan.Owner.Title,
    ["changes"] = new JArray(new JObject
    {
     ["field"] = "external-defect",
     ["before"] = AiActionLocalization.DefectNotCreated,
     ["after"] = AiActionLocalization.DefectWillBeCreated
    }),
    ["affectedObjectCount"] = 2,
    ["riskClass"] = AiActionRiskClass.ExternalIntegration.ToString(),
    ["requiresExplicitCommit"] = true,
    ["unchanged"] = false
   },
   PreviewLifetime));
 }

 /// <summary>
 /// Previews adding a comment to a linked defect. The draft stores the plan's comment and the ids
 /// of the plan's attachments. The summary reports the comment's length and the attachment count,
 /// and the risk class is Mutating.
 /// </summary>
 private AiActionPreviewHandle PrepareDefectComment(
  Project project, User user, AiActionActorBinding actor,
  string key, JObject arguments)
 {
  EnsureProperties(arguments,
   "parentKind", "parentId", "linkId", "comment", "attachmentIds");
  var (kind, parentId) = ReadDefectLinkOwner(arguments);
  int linkId = ReadPositiveId(arguments, "linkId");
  // Same 50,000-character limit as a field value.
  string comment = ReadDefectString(arguments, "comment", 50_000);
  int[] attachmentIds = ReadDefectAttachmentIds(arguments);
  var plan = ExecuteDefectWorkflowCall(
   () => DefectWorkflowService.PrepareComment(
    project, user, kind, parentId, linkId, comment, attachmentIds),
   "prepare-comment");
  ThrowForDefectWorkflowCode(plan.Code, committing: false);
  return _previewStore.Prepare(new AiActionPreviewDraft(
   actor, "project.defect.comment.add", key,
   CreateCommentArguments(
    kind, parentId, linkId, plan.Comment,
    plan.Attachments.Select(item => item.ID)),
   DefectWorkflowService.FingerprintComment(project, user, plan),
   new JObject
   {
    ["summary"] = AiActionLocalization.PreviewAddDefectComment(
     plan.Link.AlternativeIssueIDIntelligent, plan.Owner.Title,
     plan.Comment.Length, plan.Attachments.Count),
    ["operation"] = "add-defect-comment",
    ["entityType"] = "defect-link",
    ["itemId"] = linkId,
    ["parentKind"] = kind,
    ["title"] = plan.Link.AlternativeIssueIDIntelligent,
    ["changes"] = new JArray(new JObject
    {
     ["field"] = "external-comment",
     ["before"] = string.Empty,
     ["after"] = AiActionLocalization.DefectCommentAdded
    }),
    ["affectedObjectCount"] = 1,
    ["riskClass"] = AiActionRiskClass.Mutating.ToString(),
    ["requiresExplicitCommit"] = true,
    ["unchanged"] = false
   },
   PreviewLifetime));
 }
}
