/*
 * Confirms previewed requirement-chapter edits and runs a two-phase import of requirements from a
 * staged Word attachment. An edit compares a composite fingerprint captured at preview with the
 * live chapter, then writes through a delegate; concurrency and lock failures become conflicts.
 * The import parses and bounds its arguments, prepares a preview from the staged file, and stores
 * normalized arguments with a consumption id and the preparation fingerprint. At commit it
 * inspects and prepares again, requires the same fingerprint, and only then consumes the
 * attachment and executes. A context builder runs the same preparation with default options to
 * describe the choices available before any draft exists.
 */
using System;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

/// <summary>
/// Executes persisted project-action drafts after the user has explicitly confirmed their exact preview.
/// </summary>
public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Loads the chapter named by the draft's itemId and checks update permission before any
    /// fingerprint comparison. A missing chapter raises TargetNotFound and a refused permission
    /// raises TargetUnavailable. The lambda binds project and user so that the generic
    /// CommitRequirementUpdate can call RequirementService.Update with only title, description and
    /// structure fingerprint.
    /// </summary>
    private static JObject CommitRequirementChapterUpdate(
        Project project,
        User user,
        AiActionPreviewDraft draft)
    {
        ReqChapter item = project.RequirementsManager.GetChapterByID(
            draft.Arguments["itemId"]!.Value<int>(),
            DataCacheUsage.UseAndUpdateCache) ?? throw new AiActionException(
            AiActionErrorCode.TargetNotFound);
        if (!RequirementService.CanUpdate(project, user, item))
        {
            throw new AiActionException(AiActionErrorCode.TargetUnavailable);
        }

        var result = CommitRequirementUpdate(
            item,
            draft,
            (title, description, fingerprint) => RequirementService.Update(
                project,
                user,
                item,
                title,
                description,
                fingerprint));
        // Any non-success code from the update is raised inside CompleteRequirementUpdate. The
        // completion message uses the title read from the loaded chapter.
        return CompleteRequirementUpdate(
            result,
            "requirement",
            RequirementChapterParentKind,
            AiActionLocalization.UpdatedRequirementChapter(DisplayPlainTitle(item)));
    }

    /// <summary>
    /// Joins three parts with '|': the object fingerprint, the unique id in "D" format, and the
    /// content fingerprint. CommitRequirementUpdate depends on the content part coming last,
    /// because it slices after the final '|'.
    /// </summary>
    private static string RequirementUpdateFingerprint(DBObjectBase item)
    {
        string contentFingerprint = RequirementStructureService.ReadBasicsEditFingerprint(item);
        return $"{ObjectFingerprint(item)}|{item.UniqueID:D}|{contentFingerprint}";
    }

    private static RequirementStructureResult<T> CommitRequirementUpdate<T>(
        T item,
        AiActionPreviewDraft draft,
        Func<string, string, string, RequirementStructureResult<T>> update)
        where T : DBObjectBase
    {
        // Ordinal comparison with the fingerprint stored in the draft at preview. A change to the
        // object, its unique id or its editable content since then is rejected with TargetConflict
        // before anything is written.
        if (!string.Equals(RequirementUpdateFingerprint(item), draft.TargetFingerprint, StringComparison.Ordinal))
        {
            throw new AiActionException(AiActionErrorCode.TargetConflict);
        }

        // Keeps only the text after the last '|', which is the content fingerprint, so the update
        // service can recheck content during the write. Example: a stored fingerprint "A|G|C" has
        // its last '|' at index 3, and the slice from 4 yields "C".
        string structureFingerprint = draft.TargetFingerprint[(draft.TargetFingerprint.LastIndexOf('|') + 1)..];
        try
        {
            // Title and description HTML come from the arguments stored in the confirmed draft, so
            // the user gets exactly what the preview showed.
            return update(
                draft.Arguments["title"]!.Value<string>()!,
                draft.Arguments["descriptionHtml"]!.Value<string>()!,
                structureFingerprint);
        }
        catch (Exception exception) when (exception is DBConcurrencyException or LockException)
        {
            // Concurrency and lock failures during the write are reported as TargetConflict, the
            // same code as a fingerprint mismatch, with the cause kept as the inner exception.
            // Other exceptions propagate unchanged.
            throw new AiActionException(AiActionErrorCode.TargetConflict, exception);
        }
    }

    /// <summary>
    /// A non-success code, or a success with no item, goes to ThrowForRequirementCode. Otherwise
    /// the response carries the item id, plain title, whether anything changed, the route URL, and
    /// a fresh object fingerprint as objectVersion.
    /// </summary>
    private static JObject CompleteRequirementUpdate<T>(
        RequirementStructureResult<T> result,
        string entityType,
        string routeKind,
        string message)
        where T : DBObjectBase
    {
        if (result.Code != RequirementStructureCode.Success || result.Item is null)
        {
            ThrowForRequirementCode(result.Code);
        }

        return new JObject
        {
            ["message"] = message,
            ["entityType"] = entityType,
            ["itemId"] = result.Item!.ID,
            ["title"] = DisplayPlainTitle(result.Item),
            ["changed"] = result.WasChanged,
            ["url"] = RequirementUrl(routeKind, result.Item.ID),
            ["objectVersion"] = ObjectFingerprint(result.Item)
        };
    }

    /// <summary>
    /// Returns the raw description of a folder, document or chapter. A null description or any
    /// other type yields an empty string.
    /// </summary>
    private static string RequirementDescription(DBObjectBase item) =>
        item switch
        {
            ReqFolder folder => folder.DescriptionRaw ?? string.Empty,
            ReqDocument document => document.DescriptionRaw ?? string.Empty,
            ReqChapter chapter => chapter.DescriptionRaw ?? string.Empty,
            _ => string.Empty
        };

    /// <summary>
    /// Validates the import arguments in a fixed order, raising InvalidInput on the first failure.
    /// Both preparation and commit use it; commit additionally requires a consumption id.
    /// </summary>
    private static ParsedRequirementWordImport ReadRequirementWordImportArguments(
        JObject arguments,
        bool requireConsumptionId = false)
    {
        EnsureProperties(
            arguments,
            "destinationKind",
            "destinationId",
            "attachmentReferenceId",
            "selectedUniques",
            "chapterNamePrefix",
            "chapterNameSuffix",
            "existingChapterHandling",
            "changeReviewState",
            "initialReviewState",
            "consumptionId");
        // The destination kind is required, may have at most 20 characters, and must be root,
        // folder, or the document or chapter parent kind.
        string destinationKind = ReadWordImportString(arguments, "destinationKind", 20, required: true);
        bool destinationIsKnown = destinationKind is "root" or "folder"
            or RequirementDocumentParentKind or RequirementChapterParentKind;
        if (!destinationIsKnown || arguments["destinationId"]?.Type != JTokenType.Integer)
        {
            throw new AiActionException(AiActionErrorCode.InvalidInput);
        }

        // The id must be a JSON integer from 0 to int.MaxValue. Parsing it as a long catches
        // larger values before the later Value<int>() read. Example: 3000000000 parses as a long
        // but exceeds int.MaxValue, so it is rejected; 0 is accepted.
        bool destinationOutOfRange = !long.TryParse(arguments["destinationId"]!.ToString(), out long rawDestination) || rawDestination is < 0 or > int.MaxValue;
        if (destinationOutOfRange)
        {
            throw new AiActionException(AiActionErrorCode.InvalidInput);
        }

        // A missing property means an empty selection. An explicit JSON null is a JValue rather
        // than C# null, so it falls to the last arm and is rejected, as is any non-array or an
        // array of more than 500 entries.
        JArray? rawSelection = arguments["selectedUniques"] switch
        {
            null => null,
            JArray selection when selection.Count <= 500 => selection,
            _ => throw new AiActionException(AiActionErrorCode.InvalidInput)
        };
        string[] selection2 = rawSelection is null
            ? Array.Empty<string>()
            : rawSelection
                .Select(value =>
                {
                    // Every entry must be a JSON string. Entries are trimmed before the blank and
                    // length checks below.
                    if (value.Type != JTokenType.String)
                    {
                        throw new AiActionException(AiActionErrorCode.InvalidInput);
                    }
                    return value.Value<string>()?.Trim() ?? string.Empty;
                })
                .ToArray();
        foreach (string selected in selection2)
        {
            // Blank entries and entries over 256 characters (after trimming) are rejected.
            // Duplicates are not filtered here.
            if (string.IsNullOrWhiteSpace(selected) || selected.Length > 256)
            {
                throw new AiActionException(AiActionErrorCode.InvalidInput);
            }
        }

        // The value must be a real JSON boolean, so the string "true" is rejected.
        if (arguments["changeReviewState"]?.Type != JTokenType.Boolean)
        {
            throw new AiActionException(AiActionErrorCode.InvalidInput);
        }
        string referenceId = ReadAttachmentReference(arguments)!;
        // While preparing, the caller may not send a consumptionId. RequirementWordImportArguments
        // adds it when the draft is stored, and commit then requires it.
        bool unexpectedConsumption = !requireConsumptionId && arguments["consumptionId"] is not null;
        if (unexpectedConsumption)
        {
            throw new AiActionException(AiActionErrorCode.InvalidInput);
        }

        if (requireConsumptionId)
        {
            // At commit the id must be a string that parses as a Guid other than Guid.Empty. This
            // is what makes the later Guid.Parse in CommitRequirementWordImport succeed.
            if (arguments["consumptionId"]?.Type != JTokenType.String
                || !Guid.TryParse(arguments["consumptionId"]!.Value<string>(), out Guid uploadId)
                || uploadId == Guid.Empty)
            {
                throw new AiActionException(AiActionErrorCode.InvalidInput);
            }
        }
        // Value<int>() here is within range because of the earlier long check. Chapter-name prefix
        // and suffix (up to 500 characters) and the initial review state (up to 50) are optional.
        // Existing-chapter handling is required, up to 30 characters.
        var request = new RequirementWordImportRequest(
            destinationKind,
            arguments["destinationId"]!.Value<int>(),
            selection2,
            ReadWordImportString(arguments, "chapterNamePrefix", 500),
            ReadWordImportString(arguments, "chapterNameSuffix", 500),
            ReadWordImportString(arguments, "existingChapterHandling", 30, required: true),
            arguments["changeReviewState"]!.Value<bool>(),
            ReadWordImportString(arguments, "initialReviewState", 50));
        return new ParsedRequirementWordImport(referenceId, request);
    }

    /// <summary>
    /// An absent property returns empty unless it is required. A non-string token, including JSON
    /// null, is rejected, as is a value that is too long or a required value that is blank. Values
    /// are not trimmed: an optional "  " is returned as is, while a required "  " is rejected.
    /// </summary>
    private static string ReadWordImportString(
        JObject arguments,
        string name,
        int maximumLength,
        bool required = false)
    {
        var token = arguments[name];
        if (token is null)
        {
            return required ? throw new AiActionException(AiActionErrorCode.InvalidInput) : string.Empty;
        }
        if (token.Type != JTokenType.String)
        {
            throw new AiActionException(AiActionErrorCode.InvalidInput);
        }
        string value = token.Value<string>() ?? string.Empty;
        if (value.Length > maximumLength || (required && string.IsNullOrWhiteSpace(value)))
        {
            throw new AiActionException(AiActionErrorCode.InvalidInput);
        }
        return value;
    }

    /// <summary>
    /// Rebuilds the arguments saved in the draft from the request returned by preparation, using
    /// the same property names the reader accepts. The consumption id is written in "D" format so
    /// that the commit-time parse accepts it.
    /// </summary>
    private static JObject RequirementWordImportArguments(
        RequirementWordImportRequest request,
        string referenceId,
        Guid consumptionId) =>
        new()
        {
            ["destinationKind"] = request.DestinationKind,
            ["destinationId"] = request.DestinationId,
            ["attachmentReferenceId"] = referenceId,
            ["selectedUniques"] = new JArray(request.SelectedUniques),
            ["chapterNamePrefix"] = request.ChapterNamePrefix,
            ["chapterNameSuffix"] = request.ChapterNameSuffix,
            ["existingChapterHandling"] = request.ExistingChapterHandling,
            ["changeReviewState"] = request.ChangeReviewState,
            ["initialReviewState"] = request.InitialReviewState,
            ["consumptionId"] = consumptionId.ToString("D")
        };

    /// <summary>
    /// Success returns without throwing. NotFoundOrDenied maps to TargetUnavailable and
    /// TargetChanged to TargetConflict; every other code becomes InvalidInput, with the diagnostic
    /// exception attached.
    /// </summary>
    private static void ThrowForRequirementWordImportCode(
        RequirementWordImportCode code,
        Exception? diagnosticException)
    {
        if (code == RequirementWordImportCode.Success)
        {
            return;
        }
        throw new AiActionException(code switch
        {
            RequirementWordImportCode.NotFoundOrDenied => AiActionErrorCode.TargetUnavailable,
            RequirementWordImportCode.TargetChanged => AiActionErrorCode.TargetConflict,
            _ => AiActionErrorCode.InvalidInput
        }, diagnosticException);
    }

    /// <summary>
    /// Parses the arguments and derives a consumption id from the actor, action name, key and
    /// reference. It then reads the staged file without consuming it, prepares the import, and
    /// stores a preview draft whose arguments and fingerprint the commit path checks again.
    /// </summary>
    private AiActionPreviewHandle PrepareRequirementWordImport(
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments)
    {
        var parsed = ReadRequirementWordImportArguments(arguments);
        string referenceId = parsed.ReferenceId;
        Guid uploadId = AiActionAttachmentStagingService.CreateConsumptionId(
            actor,
            "project.requirement.word-import",
            key,
            referenceId);
        AiActionAttachmentContent content = InspectStagedAttachment(actor, referenceId, uploadId);
        RequirementWordImportPreparation preparation = WithRequirementWordImportSource(
            content,
            source => RequirementWordImportService.Prepare(project, user, source, parsed.Request));
        // Throws before the preview is used, so on success the code treats the preview as
        // non-null.
        ThrowForRequirementWordImportCode(preparation.Code, preparation.DiagnosticException);
        RequirementWordImportPreview preview = preparation.Preview!;
        // Stores the request returned by preparation rather than the one parsed here, so the draft
        // holds the service's normalized values.
        JObject normalizedArguments = RequirementWordImportArguments(
            preparation.Request,
            referenceId,
            uploadId);
        // affectedObjectCount adds document creates, chapter creates, overwrites and attachment
        // creates; skips and review-state changes are not counted. Example: 1 document, 4
        // chapters, 2 overwrites and 3 attachments give 10. The byte length and SHA-256 identify
        // the exact file being previewed.
        var model = new JObject
        {
            ["summary"] = AiActionLocalization.PreviewRequirementWordImport(
                preview.DocumentCreateCount,
                preview.ChapterCreateCount,
                preview.ChapterOverwriteCount,
                preview.ChapterSkipCount),
            ["operation"] = "requirement-word-import",
            ["entityType"] = "requirement-word-import",
            ["destinationKind"] = preparation.Request.DestinationKind,
            ["destinationId"] = preparation.Request.DestinationId,
            ["documentCreateCount"] = preview.DocumentCreateCount,
            ["chapterCreateCount"] = preview.ChapterCreateCount,
            ["chapterOverwriteCount"] = preview.ChapterOverwriteCount,
            ["chapterSkipCount"] = preview.ChapterSkipCount,
            ["attachmentCreateCount"] = preview.AttachmentCreateCount,
            ["reviewStateChangeCount"] = preview.ReviewStateChangeCount,
            ["areOverwrittenChaptersInUse"] = preview.AreOverwrittenChaptersInUse,
            ["byteLength"] = content.Content.Length,
            ["sha256"] = content.Sha256,
            ["sourceItems"] = new JArray(preparation.SourceItems.Select(item =>
                new JObject
                {
                    ["unique"] = item.Unique,
                    ["parentUnique"] = item.ParentUnique is null ? JValue.CreateNull() : item.ParentUnique,
                    ["title"] = item.Title,
                    ["level"] = item.Level,
                    ["selected"] = item.Selected
                })),
            ["affectedObjectCount"] = preview.DocumentCreateCount + preview.ChapterCreateCount
                + preview.ChapterOverwriteCount + preview.AttachmentCreateCount,
            ["executionSemantics"] = "revalidate-file-and-target; " +
                "compensate-partial-import-on-runtime-failure",
            ["riskClass"] = AiActionRiskClass.DestructiveMutation.ToString(),
            ["requiresExplicitCommit"] = true
        };
        // The preparation fingerprint becomes the draft's target fingerprint, which
        // CommitRequirementWordImport requires to match exactly.
        var draft = new AiActionPreviewDraft(
            actor,
            "project.requirement.word-import",
            key,
            normalizedArguments,
            preparation.Fingerprint,
            model,
            PreviewLifetime);
        return _previewStore.Prepare(draft);
    }

    private JObject CommitRequirementWordImport(
        Project project,
        User user,
        AiActionPreviewDraft draft)
    {
        var parsed = ReadRequirementWordImportArguments(draft.Arguments, requireConsumptionId: true);
        // Parsing here cannot fail, because the reader above already required a valid, non-empty
        // Guid.
        Guid consumptionId = Guid.Parse(draft.Arguments["consumptionId"]!.Value<string>()!);
        // This call resolves to the local function at the end of this method, which forwards to
        // the member with errorCode. A file that cannot be read at commit is therefore reported as
        // TargetConflict.
        AiActionAttachmentContent content = InspectStagedAttachment(
            draft.Actor,
            parsed.ReferenceId,
            consumptionId,
            failure: AiActionErrorCode.TargetConflict);
        // Prepares again against the current project state. A different fingerprint means the file
        // or the destination changed since the preview, and the import stops before the attachment
        // is consumed.
        RequirementWordImportPreparation preparation = WithRequirementWordImportSource(
            content,
            source => RequirementWordImportService.Prepare(project, user, source, parsed.Request));
        ThrowForRequirementWordImportCode(preparation.Code, preparation.DiagnosticException);
        if (!string.Equals(preparation.Fingerprint, draft.TargetFingerprint, StringComparison.Ordinal))
        {
            throw new AiActionException(AiActionErrorCode.TargetConflict);
        }
        // The attachment is consumed only after every check has passed. Execution uses the
        // consumed content together with the confirmed fingerprint.
        content = ConsumeStagedAttachment(draft.Actor, parsed.ReferenceId, consumptionId);
        RequirementWordImportResult result = WithRequirementWordImportSource(
            content,
            source => RequirementWordImportService.Execute(
                project,
                user,
                source,
                parsed.Request,
                draft.TargetFingerprint));
        // Execution codes are mapped the same way as preparation codes. The response links to the
        // resulting requirement document and returns the result fingerprint as objectVersion.
        ThrowForRequirementWordImportCode(result.Code, result.DiagnosticException);
        return new JObject
        {
            ["message"] = AiActionLocalization.CompletedRequirementWordImport(
                result.ImportSuccessCount,
                result.ReplacedCount,
                result.SkippedCount),
            ["entityType"] = "requirement-word-import",
            ["itemId"] = result.RequirementDocumentId,
            ["requirementDocumentId"] = result.RequirementDocumentId,
            ["importSuccessCount"] = result.ImportSuccessCount,
            ["importErrorCount"] = result.ImportErrorCount,
            ["replacedCount"] = result.ReplacedCount,
            ["skippedCount"] = result.SkippedCount,
            ["url"] = $"/project/requirements/document/{result.RequirementDocumentId}",
            ["objectVersion"] = result.Fingerprint
        };

        // The staged file, with the error a failure to read it is reported as.
        AiActionAttachmentContent InspectStagedAttachment(AiActionActorBinding actor, string referenceId, Guid consumptionId,
            AiActionErrorCode failure) =>
            this.InspectStagedAttachment(actor, referenceId, consumptionId, errorCode: failure);
    }

    /// <summary>
    /// Describes a staged file and a destination before any draft exists. It uses the key "context"
    /// for the consumption id and a default request: no selection, no affixes, IgnoreExisting, and
    /// no review-state change.
    /// </summary>
    internal JObject CreateRequirementWordImportActionContext(
        Project project,
        User user,
        AiActionActorBinding actor,
        string referenceId,
        string destinationKind,
        int destinationId)
    {
        Guid uploadId = AiActionAttachmentStagingService.CreateConsumptionId(
            actor,
            "project.requirement.word-import",
            "context",
            referenceId);
        AiActionAttachmentContent content = InspectStagedAttachment(actor, referenceId, uploadId);
        var request = new RequirementWordImportRequest(
            destinationKind,
            destinationId,
            Array.Empty<string>(),
            string.Empty,
            string.Empty,
            "IgnoreExisting",
            false,
            string.Empty);
        RequirementWordImportPreparation preview = WithRequirementWordImportSource(
            content,
            source => RequirementWordImportService.Prepare(project, user, source, request));
        ThrowForRequirementWordImportCode(preview.Code, preview.DiagnosticException);
        // The limits of 500 match the selection count and the prefix/suffix lengths enforced by
        // ReadRequirementWordImportArguments. Review-state options are listed only when review is
        // enabled, and Distinct collapses enum names that share a value.
        var model = new JObject
        {
            ["destinationKind"] = preview.Request.DestinationKind,
            ["destinationId"] = preview.Request.DestinationId,
            ["byteLength"] = content.Content.Length,
            ["sha256"] = content.Sha256,
            ["maximumSelectionCount"] = 500,
            ["maximumAffixLength"] = 500,
            ["existingChapterHandlingAvailable"] = preview.Destination.ExistingChapterHandlingAvailable,
            ["existingChapterHandlingOptions"] = new JArray(
                "IgnoreExisting",
                "SkipExisting",
                "OverwriteExisting"),
            ["reviewStateOptions"] = project.Settings.ReviewSettings.EnableReview
                ? new JArray(Enum.GetValues<ReviewItemState>().Distinct()
                    .Select(state => new JObject
                    {
                        ["value"] = state.DeclaredName(),
                        ["text"] = StringHelper.GetEnumDescription(state, true)
                    }))
                : new JArray(),
            ["items"] = new JArray(preview.SourceItems.Select(item =>
                new JObject
                {
                    ["unique"] = item.Unique,
                    ["parentUnique"] = item.ParentUnique is null ? JValue.CreateNull() : item.ParentUnique,
                    ["title"] = item.Title,
                    ["level"] = item.Level
                }))
        };
        return model;
    }
}
