/*
 * Prepares and commits AI-driven saves and deletes of a project's release contexts, in two phases.
 * The prepare step checks permission, loads the release-context settings document, and turns the
 * arguments into an editor request. It then stores a preview draft with normalized JSON arguments
 * and a fingerprint built from the document's version and revision. The commit step re-checks
 * permission and reloads the document, rejecting it with StaleTarget if the fingerprint no longer
 * matches. It then rebuilds the request from the stored arguments and calls the editor. Editor
 * failure codes are translated into AI action error codes throughout.
 */
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Controllers;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
   /// <summary>
   /// A missing context is reported as TargetNotFound here, while the same case at commit time is
   /// StaleTarget. This is because at commit the draft once pointed at an existing item.
   /// </summary>
   private AiActionPreviewHandle PrepareReleaseContextDelete(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
   {
      EnsureCanManageReleaseContexts(project, user);
      EnsureProperties(arguments, "contextId");
      var document = LoadReleaseContexts(project);
      var id = ReadGuid(arguments, "contextId");
      var item = document.Contexts.FirstOrDefault(candidate => candidate.Id == id)
         ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);
      // Capturing the loaded revision makes the later delete conditional on the document not
      // having moved since this preview.
      var request = new ProjectReleaseContextDeleteRequest { Id = id, Revision = document.Revision };
      // Lets the editor check the delete before any preview is stored, so a rejected delete fails
      // now with a mapped error code.
      EnsureReleaseContextPrepared(ReleaseContextEditor.PrepareDelete(project, request));
      // Only these two keys are stored, and CommitReleaseContextDelete reads exactly them back.
      var prepared = new JObject
      {
         ["contextId"] = id,
         ["expectedRevision"] = document.Revision
      };
      return _previewStore.Prepare(new AiActionPreviewDraft(
         actor,
         "project.release-context.delete",
         key,
         prepared,
         ReleaseContextFingerprint(document),
         ReleaseContextPreview("delete", item, AiActionLocalization.PreviewDeleteReleaseContext(item.Title), AiActionRiskClass.DestructiveOrImpermanent, null),
         PreviewLifetime));
   }

   /// <summary>
   /// The fingerprint check runs before the stored arguments are turned back into a request. So a
   /// save prepared against an older revision never reaches the editor.
   /// </summary>
   private JObject CommitReleaseContextSave(Project project, User user, AiActionPreviewDraft draft)
   {
      EnsureCanManageReleaseContexts(project, user);
      EnsureReleaseContextsUnchanged(project, draft);
      var request = RequestFromPrepared(draft.Arguments);
      var result = ReleaseContextEditor.Save(project, user, request);
      EnsureReleaseContextMutation(result);
      // The title is always present because ReleaseContextArguments writes the trimmed, validated
      // title into every save draft.
      var title = draft.Arguments["title"]!.Value<string>()!;
      // objectVersion is the prepared revision plus one; for example, a draft prepared at revision
      // 7 reports 8.
      return new JObject
      {
         ["message"] = result.WasCreated
            ? AiActionLocalization.CreatedReleaseContext(title)
            : AiActionLocalization.UpdatedReleaseContext(title),
         ["entityType"] = "release-context",
         ["itemId"] = result.ContextId,
         ["title"] = title,
         ["url"] = $"/project/settings/release-contexts?edit={result.ContextId:D}",
         ["objectVersion"] = request.Revision + 1
      };
   }

   /// <summary>
   /// Deletes the context named in the draft after confirming the document fingerprint still
   /// matches the one taken at preview time.
   /// </summary>
   private JObject CommitReleaseContextDelete(Project project, User user, AiActionPreviewDraft draft)
   {
      EnsureCanManageReleaseContexts(project, user);
      var document = EnsureReleaseContextsUnchanged(project, draft);
      var id = draft.Arguments["contextId"]!.Value<Guid>();
      var item = document.Contexts.FirstOrDefault(candidate => candidate.Id == id)
         ?? throw new AiActionException(AiActionErrorCode.StaleTarget);
      // Since the fingerprint matched, the stored expectedRevision equals the reloaded document's
      // revision.
      var result = ReleaseContextEditor.Delete(project, new ProjectReleaseContextDeleteRequest
      {
         Id = id,
         Revision = draft.Arguments["expectedRevision"]!.Value<long>()
      });
      EnsureReleaseContextMutation(result);
      return new JObject
      {
         ["message"] = AiActionLocalization.DeletedReleaseContext(item.Title),
         ["entityType"] = "release-context",
         ["itemId"] = id,
         ["title"] = item.Title,
         ["url"] = "/project/settings/release-contexts",
         ["objectVersion"] = document.Revision + 1
      };
   }

   /// <summary>
   /// The fingerprint comes from the document that was loaded when the request was built. Any
   /// revision change between this call and the commit therefore makes the commit fail as stale.
   /// </summary>
   private AiActionPreviewHandle StoreReleaseContextPreview(
      AiActionActorBinding actor,
      string key,
      string capabilityId,
      ProjectReleaseContextSaveRequest request,
      ProjectReleaseContext candidate,
      ProjectReleaseContextDocument loaded,
      string summary,
      ProjectReleaseContext? existing)
   {
      var prepared = ReleaseContextArguments(request);
      return _previewStore.Prepare(new AiActionPreviewDraft(
         actor,
         capabilityId,
         key,
         prepared,
         ReleaseContextFingerprint(loaded),
         ReleaseContextPreview("save", candidate, summary, AiActionRiskClass.Write, existing),
         PreviewLifetime));
   }

   /// <summary>
   /// Builds the JSON shown to the user before commit. Delete previews stop after the common
   /// fields, and save previews add a list of before/after pairs.
   /// </summary>
   private static JObject ReleaseContextPreview(
      string operation,
      ProjectReleaseContext item,
      string summary,
      AiActionRiskClass risk,
      ProjectReleaseContext? existing)
   {
      var preview = new JObject
      {
         ["summary"] = summary,
         ["operation"] = operation,
         ["entityType"] = "release-context",
         ["title"] = item.Title,
         ["affectedObjectCount"] = 1,
         ["riskClass"] = risk.ToString(),
         ["requiresExplicitCommit"] = true
      };
      if (operation == "delete")
         return preview;
      // For a new context, existing is null, so every before value is empty except the link count,
      // which becomes "0".
      preview["changes"] = new JArray
      {
         Change("title", existing?.Title ?? string.Empty, item.Title),
         Change(
            "releaseContextKind",
            existing is null ? string.Empty : ProjectReleaseContextWebLocalization.Kind(existing.Kind),
            ProjectReleaseContextWebLocalization.Kind(item.Kind)),
         Change(
            "releaseContextStatus",
            existing is null ? string.Empty : ProjectReleaseContextWebLocalization.Status(existing.Status),
            ProjectReleaseContextWebLocalization.Status(item.Status)),
         Change("releaseContextPeriod", Period(existing), Period(item)),
         Change(
            "releaseContextLinks",
            LinkCount(existing).ToString(CultureInfo.CurrentCulture),
            LinkCount(item).ToString(CultureInfo.CurrentCulture))
      };
      return preview;
   }

   /// <summary>
   /// Merges the arguments over an existing context: a property left out keeps its current value. A
   /// new context gets Guid.Empty, FeatureAcceptance, Draft and a title that must be non-empty.
   /// </summary>
   private static ProjectReleaseContextSaveRequest ReadReleaseContextRequest(JObject arguments, long revision, ProjectReleaseContext? existing) => new()
   {
      Id = existing?.Id ?? Guid.Empty,
      Revision = revision,
      Title = ReadReleaseText(arguments, "title", existing?.Title, existing is null, AiQuickRowLimit),
      Kind = ReadReleaseEnum(
         arguments,
         "kind",
         existing?.Kind ?? ProjectReleaseContextKind.FeatureAcceptance),
      Status = ReadReleaseEnum(
         arguments,
         "status",
         existing?.Status ?? ProjectReleaseContextStatus.Draft),
      StartDate = ReadReleaseDate(arguments, "startDate", existing?.StartDate),
      EndDate = ReadReleaseDate(arguments, "endDate", existing?.EndDate),
      ExternalReference = ReadReleaseText(arguments, "externalReference", existing?.ExternalReference, false, 500),
      TestPlanIds = ReadReleaseIds(arguments, "testPlanIds", existing?.TestPlanIds),
      TestRunIds = ReadReleaseIds(arguments, "testRunIds", existing?.TestRunIds),
      RequirementIds = ReadReleaseIds(arguments, "requirementIds", existing?.RequirementIds)
   };

   /// <summary>
   /// Reverses ReleaseContextArguments and expects every key it writes. Enums come back from their
   /// names, and dates from yyyy-MM-dd strings or null.
   /// </summary>
   private static ProjectReleaseContextSaveRequest RequestFromPrepared(JObject value) => new()
   {
      Id = value["contextId"]!.Value<Guid>(),
      Revision = value["expectedRevision"]!.Value<long>(),
      Title = value["title"]!.Value<string>()!,
      Kind = (int)Enum.Parse<ProjectReleaseContextKind>(value["kind"]!.Value<string>()!),
      Status = (int)Enum.Parse<ProjectReleaseContextStatus>(value["status"]!.Value<string>()!),
      StartDate = ParsePreparedDate(value["startDate"]),
      EndDate = ParsePreparedDate(value["endDate"]),
      ExternalReference = value["externalReference"]!.Value<string>()!,
      TestPlanIds = value["testPlanIds"]!.Values<int>().ToArray(),
      TestRunIds = value["testRunIds"]!.Values<int>().ToArray(),
      RequirementIds = value["requirementIds"]!.Values<int>().ToArray()
   };

   /// <summary>
   /// Enums are stored by name and dates in invariant yyyy-MM-dd form, so the draft reads back the
   /// same regardless of the current culture.
   /// </summary>
   private static JObject ReleaseContextArguments(ProjectReleaseContextSaveRequest request) => new()
   {
      ["contextId"] = request.Id,
      ["expectedRevision"] = request.Revision,
      ["title"] = request.Title,
      ["kind"] = ((ProjectReleaseContextKind)request.Kind).ToString(),
      ["status"] = ((ProjectReleaseContextStatus)request.Status).ToString(),
      ["startDate"] = request.StartDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
      ["endDate"] = request.EndDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
      ["externalReference"] = request.ExternalReference,
      ["testPlanIds"] = new JArray(request.TestPlanIds),
      ["testRunIds"] = new JArray(request.TestRunIds),
      ["requirementIds"] = new JArray(request.RequirementIds)
   };

   /// <summary>
   /// Hands the nine field names, plus contextId when includeId is true, to EnsureProperties.
   /// </summary>
   private static void EnsureReleaseContextProperties(JObject arguments, bool includeId)
   {
      var names = new List<string>
      {
         "title",
         "kind",
         "status",
         "startDate",
         "endDate",
         "externalReference",
         "testPlanIds",
         "testRunIds",
         "requirementIds"
      };
      if (includeId)
         names.Add("contextId");
      EnsureProperties(arguments, names.ToArray());
   }

   /// <summary>
   /// An absent property yields the fallback or an empty string. A present one must be a JSON
   /// string, so an explicit null is rejected.
   /// </summary>
   private static string ReadReleaseText(
      JObject arguments,
      string name,
      string? fallback,
      bool required,
      int maximum)
   {
      if (arguments.Property(name) is null)
         return fallback ?? string.Empty;
      var token = arguments[name];
      if (token is null || token.Type != JTokenType.String)
         throw Invalid();
      // Trimming happens before the checks, so "  abc  " counts as length 3 and a blank required
      // title fails.
      var value = token.Value<string>()?.Trim() ?? string.Empty;
      if (value.Length > maximum || (required && value.Length == 0))
         throw Invalid();
      return value;
   }

   /// <summary>
   /// An absent property converts the fallback to its int value; otherwise ReadEnum parses the
   /// argument.
   /// </summary>
   private static int ReadReleaseEnum<T>(JObject arguments, string name, T fallback)
      where T : struct, Enum => Convert.ToInt32(
         arguments.Property(name) is null ? fallback : ReadEnum<T>(arguments, name),
         CultureInfo.InvariantCulture);

   /// <summary>
   /// There are three cases. An absent property keeps the fallback, an explicit JSON null clears
   /// the date, and anything else must be a string in exact yyyy-MM-dd form.
   /// </summary>
   private static DateOnly? ReadReleaseDate(JObject arguments, string name, DateOnly? fallback)
   {
      if (arguments.Property(name) is null)
         return fallback;
      var token = arguments[name];
      if (token is not null && token.Type == JTokenType.Null)
         return null;
      if (
         token is null
         || token.Type != JTokenType.String
         || !DateOnly.TryParseExact(
            token.Value<string>(),
            "yyyy-MM-dd",
            CultureInfo.InvariantCulture,
            DateTimeStyles.None,
            out var date))
      {
         throw Invalid();
      }
      return date;
   }

   /// <summary>
   /// An absent property returns a copy of the fallback, or an empty array.
   /// </summary>
   private static int[] ReadReleaseIds(
      JObject arguments,
      string name,
      IReadOnlyList<int>? fallback)
   {
      if (arguments.Property(name) is null)
         return (fallback ?? Array.Empty<int>()).ToArray();
      // The list must be a JSON array of at most 500 entries.
      if (arguments[name] is not JArray values || values.Count > 500)
         throw Invalid();
      // Non-integer tokens become 0 so the positivity check below rejects them. For example, [3,
      // "x"] fails, and so does [3, 3] as a duplicate.
      var result = values
         .Select(value => value.Type == JTokenType.Integer ? value.Value<int>() : 0)
         .ToArray();
      if (result.Any(id => id <= 0) || result.Distinct().Count() != result.Length)
         throw Invalid();
      return result;
   }

   /// <summary>
   /// A missing token or JSON null means no date. Anything else must match the format written by
   /// ReleaseContextArguments, or ParseExact throws.
   /// </summary>
   private static DateOnly? ParsePreparedDate(JToken? token)
   {
      if (token is null || token.Type != JTokenType.String || token.Value<string>() is null)
         return null;
      return DateOnly.ParseExact(
         token.Value<string>()!,
         "yyyy-MM-dd",
         CultureInfo.InvariantCulture,
         DateTimeStyles.None);
   }

   /// <summary>
   /// An unreadable or missing document is treated as StaleTarget, the same error as a changed one.
   /// </summary>
   private static ProjectReleaseContextDocument LoadReleaseContexts(Project project)
   {
      var loaded = new ProjectReleaseContextSettingsStore(null).Load(project);
      if (!loaded.IsValid || loaded.Document is null)
         throw new AiActionException(AiActionErrorCode.StaleTarget);
      return loaded.Document;
   }

   /// <summary>
   /// Returns the reloaded document so the delete commit can look up the item's title in the same
   /// state it checked.
   /// </summary>
   private static ProjectReleaseContextDocument EnsureReleaseContextsUnchanged(
      Project project,
      AiActionPreviewDraft draft)
   {
      var document = LoadReleaseContexts(project);
      if (!string.Equals(
         ReleaseContextFingerprint(document),
         draft.TargetFingerprint,
         StringComparison.Ordinal))
      {
         throw new AiActionException(AiActionErrorCode.StaleTarget);
      }
      return document;
   }

   /// <summary>
   /// The key is per project and not per context, so any edit to any release context, which changes
   /// the revision, invalidates every pending preview. For example, version 2, revision 7 gives
   /// "release-contexts:v2:r7".
   /// </summary>
   private static string ReleaseContextFingerprint(ProjectReleaseContextDocument document)
      => $"release-contexts:v{document.Version}:r{document.Revision}";

   /// <summary>
   /// A missing start or end date is shown as a dash; no context at all gives an empty string.
   /// </summary>
   private static string Period(ProjectReleaseContext? item) =>
      item is null ? string.Empty : $"{item.StartDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? "–"} – {item.EndDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? "–"}";

   /// <summary>
   /// Sums the linked test plans, test runs and requirements; for example, 2 plans, 1 run and no
   /// requirements give 3.
   /// </summary>
   private static int LinkCount(ProjectReleaseContext? item) =>
      item is null ? 0 : item.TestPlanIds.Count + item.TestRunIds.Count + item.RequirementIds.Count;

   /// <summary>
   /// Reuses the controller's CanManage check, so the AI path needs the same permission as that
   /// controller.
   /// </summary>
   private static void EnsureCanManageReleaseContexts(Project project, User user)
   {
      if (!ProjectReleaseContextsController.CanManage(project, user))
         throw new AiActionException(AiActionErrorCode.Forbidden);
   }

   /// <summary>
   /// A failed preparation with no error object passes null, which ThrowReleaseContextError maps to
   /// StaleTarget.
   /// </summary>
   private static void EnsureReleaseContextPrepared(ProjectReleaseContextMutationPreparation prepared)
   {
      if (prepared.IsSuccess)
         return;
      ThrowReleaseContextError(prepared.Error?.Code);
   }

   private static void EnsureReleaseContextMutation(ProjectReleaseContextMutationResult result)
   {
      if (result.IsSuccess)
         return;
      ThrowReleaseContextError(result.Code);
   }

   /// <summary>
   /// Only "not_found" and "invalid_request" get their own codes. Every other code, including null,
   /// is reported as StaleTarget.
   /// </summary>
   private static void ThrowReleaseContextError(string? code)
   {
      var error = code switch
      {
         "not_found" => AiActionErrorCode.TargetNotFound,
         "invalid_request" => AiActionErrorCode.InvalidArguments,
         _ => AiActionErrorCode.StaleTarget
      };
      throw new AiActionException(error);
   }

   /// <summary>
   /// True for exactly three release-review capability ids.
   /// </summary>
   private static bool IsReleaseReviewWrite(string id) => id is
      "project.release-review.snapshot-create" or
      "project.release-review.decision-record" or
      "project.release-review.invitation-revoke";

   /// <summary>
   /// Returns the exception instead of throwing, so callers can write "throw Invalid()".
   /// </summary>
   private static AiActionException Invalid() => new(AiActionErrorCode.InvalidArguments);
}
