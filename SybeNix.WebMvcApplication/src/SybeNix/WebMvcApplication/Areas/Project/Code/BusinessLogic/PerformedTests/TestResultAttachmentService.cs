/*
 * Finds, reads, checks and changes the file attachments stored on the result item of a planned
 * test case variant inside a test run. Each entry point resolves the variant through
 * TestResultItemService. Upload, Update and Delete first validate without locks, then lock the run
 * and the variant, validate again under those locks, and only then change data. Validation
 * failures come back as codes inside result records instead of exceptions. An exception thrown
 * while changing data is rethrown after undoing the upload or restoring the old metadata.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;

using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>Reads and mutates attachments of a result item after the same scoped item guards are acquired.</summary>
public sealed class TestResultAttachmentService {
    /// <summary>
    /// Limits both the uploaded file name and the trimmed display name, so an accepted file name
    /// always fits as a display name.
    /// </summary>
    public const int MaximumDisplayNameLength = 500;
    /// <summary>
    /// Applies to remarks after trimming.
    /// </summary>
    public const int MaximumRemarksLength = 10000;

    /// <summary>
    /// Shared stateless instance, used only for its instance method Resolve; the other
    /// TestResultItemService calls in this class are static.
    /// </summary>
    private static readonly TestResultItemService ResultItemService = new TestResultItemService();

    /// <summary>
    /// Returns variants in runs the user may edit whose run or variant matches the query, for
    /// choosing an upload target.
    /// </summary>
    public IReadOnlyList<TestResultAttachmentTarget> FindTargets(
        Project project,
        User user,
        string query,
        int maximumCount = 51
    ) {
        // The query is normalized once here, not again for every variant in the scan.
        var normalizedQuery = TestResultItemService.NormalizeQuery(query);
        // Flattens every run into run/variant pairs and keeps only editable runs and matching
        // pairs. It sorts case-insensitively by run path, then variant path, with the variant ID
        // as a tie-breaker so equal paths keep a stable order. The count is clamped, so 0 becomes
        // 1, 500 becomes 200 and the default stays 51. A variant without a result item reports
        // result item ID 0.
        return project.TestRunManager.GetAllTestRunsDeepFlat()
            .Where(run => TestResultItemService.CanEditRun(project, user, run))
            .SelectMany(
                run => run.GetAllPlannedTestCaseVariantsDeepFlat(new())
                    .Select(variant => new {Run = run, Variant = variant})
            )
            .Where(
                item => TestResultItemService.Matches(item.Run, item.Variant, normalizedQuery)
            )
            .OrderBy(item => item.Run.FullVisualPath, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(item => item.Variant.FullVisualPath, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(item => item.Variant.ID)
            .Take(Math.Clamp(maximumCount, 1, 200))
            .Select(
                item => new TestResultAttachmentTarget(
                    item.Variant.ID,
                    item.Variant.TitleIntelligent,
                    CreatePath(item.Run, item.Variant),
                    item.Run.ID,
                    item.Variant.ResultItem?.ID ?? 0,
                    TestResultItemService.IsQuick(item.Variant)
                )
            )
            .ToArray();
    }

    /// <summary>
    /// Builds the read model for one variant; unlike the mutating methods it never checks an
    /// expected run ID.
    /// </summary>
    public TestResultAttachmentContext? CreateContext(
        Project project,
        User user,
        int plannedTestCaseVariantId
    ) {
        // Null means the variant could not be resolved for this user, and callers receive no
        // context at all.
        var resolved = Resolve(project, user, plannedTestCaseVariantId, null);
        if (resolved == null) {
            return null;
        }

        // A missing result item yields ID 0 and an empty attachment list. Attachments are ordered
        // by display name and then ID.
        var item = resolved.Variant.ResultItem;
        return new TestResultAttachmentContext(
            resolved.Run.ID,
            resolved.Run.TitleIntelligent,
            resolved.Run.State.DeclaredName(),
            resolved.Variant.ID,
            resolved.Variant.TitleIntelligent,
            CreatePath(resolved.Run, resolved.Variant),
            item?.ID ?? 0,
            TestResultItemService.IsQuick(resolved.Variant),
            (item?.Attachments ?? new AttachmentCollection())
                .OrderBy(
                    attachment => attachment.UserReadableName,
                    StringComparer.CurrentCultureIgnoreCase
                )
                .ThenBy(attachment => attachment.ID)
                .Select(ToItem)
                .ToArray()
        );
    }

    /// <summary>
    /// Checks run in a fixed order: target, then file name and length, then the project's own
    /// upload rules. Only the first failure is reported, and once the target resolves every failure
    /// still carries the run and variant.
    /// </summary>
    public TestResultAttachmentValidation ValidateUpload(
        Project project,
        User user,
        int plannedTestCaseVariantId,
        string fileName,
        ReadOnlyMemory<byte> content,
        int? expectedTestRunId = null
    ) {
        var resolved = Resolve(project, user, plannedTestCaseVariantId, expectedTestRunId);
        if (resolved == null) {
            return Failed(TestResultAttachmentCode.TargetNotFoundOrDenied);
        }
        // Empty content is rejected here before the project validator copies the bytes with
        // ToArray.
        if (!IsSafeFileName(fileName) || content.Length <= 0) {
            return Failed(TestResultAttachmentCode.InvalidInput, resolved);
        }
        if (
            !WebAttachmentUploadValidator.TryValidate(
                project,
                fileName,
                content.ToArray(),
                out var uploadMessage
            )
        ) {
            // The validator's message is passed through so the caller can show why the file was
            // refused.
            return Failed(TestResultAttachmentCode.InvalidFile, resolved, uploadMessage);
        }

        return Succeeded(resolved);
    }

    /// <summary>
    /// Confirms that the attachment ID belongs to this variant's own result item, not merely that
    /// it exists somewhere in the project.
    /// </summary>
    public TestResultAttachmentValidation ValidateAttachment(
        Project project,
        User user,
        int plannedTestCaseVariantId,
        int attachmentId,
        int? expectedTestRunId = null
    ) {
        var resolved = Resolve(project, user, plannedTestCaseVariantId, expectedTestRunId);
        if (resolved == null) {
            return Failed(TestResultAttachmentCode.TargetNotFoundOrDenied);
        }

        var item = resolved.Variant.ResultItem;
        // A missing or empty result item cannot own attachments this check accepts, so it fails
        // before the attachment lookup.
        if (item == null || item.IsEmpty) {
            return Failed(TestResultAttachmentCode.ResultItemNotFound, resolved);
        }

        var attachment = project.AttachmentManager.GetAttachmentByID(attachmentId);
        if (attachment == null) {
            return Failed(TestResultAttachmentCode.AttachmentNotFound, resolved);
        }

        var owner = project.LoadDynamicDBObject(
            attachment.ObjectID,
            attachment.ObjectType,
            false
        );
        // The owner is loaded by stored object ID and type. An attachment of any other object, or
        // of another result item, gives Denied rather than AttachmentNotFound.
        if (owner is not PlannedTestCaseResultItem ownerItem || ownerItem.ID != item.ID) {
            return Failed(TestResultAttachmentCode.Denied, resolved);
        }

        return Succeeded(resolved, attachment);
    }

    /// <summary>
    /// Wraps TestResultItemService.Resolve and adds the optional run check. For example, a variant
    /// resolved in run 7 with expectedTestRunId 8 returns null, which callers report as
    /// TargetNotFoundOrDenied.
    /// </summary>
    private TestResultAttachmentResolved? Resolve(
        Project project,
        User user,
        int plannedTestCaseVariantId,
        int? expectedTestRunId
    ) {
        var document = ResultItemService.Resolve(project, user, plannedTestCaseVariantId);
        if (
            document == null
            || (expectedTestRunId.HasValue && document.Run.ID != expectedTestRunId.Value)
        ) {
            return null;
        }

        return new TestResultAttachmentResolved(document.Run, document.Variant);
    }

    /// <summary>
    /// The display name falls back to the file name and then to an empty string, so the view model
    /// never holds null text.
    /// </summary>
    private static TestResultAttachmentItem ToItem(Attachment attachment) => new(
        attachment.ID,
        attachment.UserReadableName ?? attachment.FileName ?? string.Empty,
        attachment.FileName ?? string.Empty,
        attachment.Remarks ?? string.Empty,
        attachment.FileExists,
        attachment.FileSize,
        attachment.IsDynamicallyLinked
    );
    /// <summary>
    /// For example, run path "Release" and variant path "Login / Valid" give "Release / Login /
    /// Valid".
    /// </summary>
    private static string CreatePath(TestRun run, PlannedTestCaseVariant variant)
        => run.FullVisualPath + " / " + variant.FullVisualPath;
    /// <summary>
    /// Path.GetFileName strips any directory part, so "dir/a.txt" becomes "a.txt", no longer equals
    /// the input, and is rejected. Names with control characters, blank names and names over 500
    /// characters also fail.
    /// </summary>
    private static bool IsSafeFileName(string? fileName)
        => !string.IsNullOrWhiteSpace(fileName)
           && fileName.Length <= MaximumDisplayNameLength
           && string.Equals(Path.GetFileName(fileName), fileName, StringComparison.Ordinal)
           && !fileName.Any(char.IsControl);
    /// <summary>
    /// A blank display name becomes null and null remarks become empty, both trimmed. Upload passes
    /// allowMissingName true and keeps the imported name; Update passes false, so a blank name
    /// there fails. For example, "  Log  " becomes "Log", while remarks of 10001 characters after
    /// trimming fail.
    /// </summary>
    private static bool TryNormalizeMetadata(
        string? displayName,
        string? remarks,
        bool allowMissingName,
        out string? normalizedName,
        out string normalizedRemarks
    ) {
        normalizedName = string.IsNullOrWhiteSpace(displayName) ? null : displayName.Trim();
        normalizedRemarks = remarks?.Trim() ?? string.Empty;
        return (allowMissingName || normalizedName != null)
               && (normalizedName?.Length ?? 0) <= MaximumDisplayNameLength
               && normalizedRemarks.Length <= MaximumRemarksLength;
    }
    /// <summary>
    /// A success result copies the variant's current result item, which may be null before the
    /// first upload.
    /// </summary>
    private static TestResultAttachmentValidation Succeeded(
        TestResultAttachmentResolved resolved,
        Attachment? attachment = null
    ) => new(
        TestResultAttachmentCode.Succeeded,
        resolved.Run,
        resolved.Variant,
        resolved.Variant.ResultItem,
        attachment,
        string.Empty
    );
    /// <summary>
    /// A failure never carries an attachment. The run, variant and item are null only when the
    /// target itself did not resolve.
    /// </summary>
    private static TestResultAttachmentValidation Failed(
        TestResultAttachmentCode code,
        TestResultAttachmentResolved? resolved = null,
        string message = ""
    ) => new(
        code,
        resolved?.Run,
        resolved?.Variant,
        resolved?.Variant.ResultItem,
        null,
        message
    );

    /// <summary>
    /// Creates an attachment on the variant's result item and creates or stores that item first if
    /// needed.
    /// </summary>
    public TestResultAttachmentMutationResult Upload(
        Project project,
        User user,
        int plannedTestCaseVariantId,
        string fileName,
        ReadOnlyMemory<byte> content,
        string? displayName = null,
        string? remarks = null,
        int? expectedTestRunId = null
    ) {
        // This unlocked check turns away invalid requests before any lock is taken.
        var preliminary = ValidateUpload(project, user, plannedTestCaseVariantId, fileName,
            content, expectedTestRunId);
        if (!preliminary.IsSuccess) {
            return Result(preliminary);
        }
        if (!TryNormalizeMetadata(
                displayName,
                remarks,
                true,
                out var normalizedName,
                out var normalizedRemarks
            )) {
            // The with expression keeps the resolved context and changes only the code.
            return Result(preliminary with {Code = TestResultAttachmentCode.InvalidInput});
        }

        // The run is locked before the variant, in the same order as in Update and Delete. Both
        // lock objects are disposed when the method returns.
        using var runLock = project.LockManager.Lock(preliminary.TestRun!);
        using var itemLock = project.LockManager.Lock(preliminary.Variant!);
        itemLock.CheckCanEdit();
        itemLock.SetDontAutoUnlockInDispose().SetUserName(user.NameIntelli);

        // Validation runs again because the result item, attachment or run assignment may have
        // changed between the first check and acquiring the locks.
        var locked = ValidateUpload(project, user, plannedTestCaseVariantId, fileName, content,
            expectedTestRunId);
        if (!locked.IsSuccess) {
            return Result(locked);
        }

        // The hasExplicitRemarks flag is remarks != null, so an empty string still overwrites the
        // importer's remarks while null leaves them as imported.
        return UploadLocked(
            project,
            user,
            locked,
            fileName,
            content,
            normalizedName,
            normalizedRemarks,
            remarks != null
        );
    }

    /// <summary>
    /// Changes the display name and remarks of one attachment; unlike Upload, a display name is
    /// required here.
    /// </summary>
    public TestResultAttachmentMutationResult Update(
        Project project,
        User user,
        int plannedTestCaseVariantId,
        int attachmentId,
        string? displayName,
        string? remarks,
        int? expectedTestRunId = null
    ) {
        var preliminary = ValidateAttachment(project, user, plannedTestCaseVariantId, attachmentId,
            expectedTestRunId);
        if (!preliminary.IsSuccess) {
            return Result(preliminary);
        }
        if (!TryNormalizeMetadata(
                displayName,
                remarks,
                false,
                out var normalizedName,
                out var normalizedRemarks
            )) {
            // Metadata that is too long or a blank name fails as InvalidInput before any lock is
            // taken.
            return Result(preliminary with {Code = TestResultAttachmentCode.InvalidInput});
        }

        // Uses the same lock order and validate-again pattern as Upload.
        using var runLock = project.LockManager.Lock(preliminary.TestRun!);
        using var itemLock = project.LockManager.Lock(preliminary.Variant!);
        itemLock.CheckCanEdit();
        itemLock.SetDontAutoUnlockInDispose().SetUserName(user.NameIntelli);

        var locked = ValidateAttachment(project, user, plannedTestCaseVariantId, attachmentId,
            expectedTestRunId);
        if (!locked.IsSuccess) {
            return Result(locked);
        }
        var attachment = locked.Attachment!;
        // Compares by ordinal, treating null remarks as empty. When nothing differs the method
        // returns success with changed false and never calls the updater.
        var changed = !string.Equals(
                attachment.UserReadableName,
                normalizedName,
                StringComparison.Ordinal
            )
            || !string.Equals(attachment.Remarks ?? string.Empty, normalizedRemarks, StringComparison.Ordinal);
        if (!changed) {
            return Result(locked);
        }

        // The old values are captured before writing so a failed update can put them back.
        var snapshot = new TestResultAttachmentMetadataSnapshot(
            attachment.UserReadableName ?? string.Empty,
            attachment.Remarks ?? string.Empty
        );
        try {
            WebAttachmentMetadataUpdater.Update(
                attachment,
                normalizedName,
                normalizedRemarks
            );
            return Result(locked, changed: true);
        }
        catch (Exception ex) {
            RestoreMetadataAfterFailure(attachment, snapshot, ex);
            // RestoreMetadataAfterFailure always throws; this throw only ends the catch block as
            // the language requires.
            throw;
        }
    }

    /// <summary>
    /// Removes one attachment after the same two-phase validation and locking as Update.
    /// </summary>
    public TestResultAttachmentMutationResult Delete(
        Project project,
        User user,
        int plannedTestCaseVariantId,
        int attachmentId,
        int? expectedTestRunId = null
    ) {
        var preliminary = ValidateAttachment(project, user, plannedTestCaseVariantId, attachmentId,
            expectedTestRunId);
        if (!preliminary.IsSuccess) {
            return Result(preliminary);
        }

        using var runLock = project.LockManager.Lock(preliminary.TestRun!);
        using var itemLock = project.LockManager.Lock(preliminary.Variant!);
        itemLock.CheckCanEdit();
        itemLock.SetDontAutoUnlockInDispose().SetUserName(user.NameIntelli);

        var locked = ValidateAttachment(project, user, plannedTestCaseVariantId, attachmentId,
            expectedTestRunId);
        if (!locked.IsSuccess) {
            return Result(locked);
        }

        // A successful ValidateAttachment always carries the attachment, so the null-forgiving
        // access is covered.
        locked.Attachment!.Delete();
        return Result(locked, changed: true);
    }

    /// <summary>
    /// Runs under the locks taken by Upload. A missing result item is created, given the variant
    /// and testing user, stored and chained to the planned test case. An empty one is stored
    /// through StoreIfEmpty, and an existing one is reused.
    /// </summary>
    private static TestResultAttachmentMutationResult UploadLocked(
        Project project,
        User user,
        TestResultAttachmentValidation validation,
        string fileName,
        ReadOnlyMemory<byte> content,
        string? displayName,
        string normalizedRemarks,
        bool hasExplicitRemarks
    ) {
        var item = validation.ResultItem;
        // Remembers whether this call created or stored the item, because only then may
        // compensation delete it.
        var createdOrMaterialized = item == null || item.IsEmpty;
        Attachment? attachment = null;
        try {
            if (item == null) {
                item = project.TestRunManager.CreateNewPlannedTestCaseResultItem(user);
                item.PlannedTestCaseVariant = validation.Variant!;
                item.TestingUser = user;
                item.Store(new DBObjectStoreOptions {SetModifyUserAndDate = true});
                new ChainingManager(project).LinkChainElementToOtherChainElement(item,
                    validation.Variant!.PlannedTestCase);
            }
            else if (item.IsEmpty) {
                item.StoreIfEmpty();
            }

            // The item must already be stored here, since the imported file is attached to it as
            // owner.
            attachment = project.AttachmentManager.ImportFile(
                content.ToArray(),
                fileName,
                item,
                user
            );
            // Metadata is written only when the caller supplied a name or explicit remarks. A null
            // name keeps the name the import assigned.
            if (displayName != null || hasExplicitRemarks) {
                WebAttachmentMetadataUpdater.Update(attachment, displayName ?? attachment.UserReadableName,
                    normalizedRemarks);
            }

            return new(
                TestResultAttachmentCode.Succeeded,
                validation.TestRun,
                validation.Variant,
                item,
                attachment,
                string.Empty,
                createdOrMaterialized,
                true
            );
        }
        catch (Exception ex) {
            // The attachment is still null if the failure happened before or during the import, so
            // compensation skips it.
            RestoreUploadAfterFailure(item, attachment, createdOrMaterialized, ex);
            throw;
        }
    }

    /// <summary>
    /// Undoes a failed upload by deleting the attachment first and then any item this upload
    /// created or stored. Each step is tried on its own, so one failed cleanup does not skip the
    /// other. It always throws: either an AggregateException with the original error first, or the
    /// original error rethrown with its stack trace.
    /// </summary>
    private static void RestoreUploadAfterFailure(
        PlannedTestCaseResultItem? item,
        Attachment? attachment,
        bool createdOrMaterialized,
        Exception primary
    ) {
        var compensationFailures = new List<Exception>();
        if (attachment != null) {
            try {
                attachment.Delete();
            }
            catch (Exception ex) {
                RecordCleanupFailure(
                    compensationFailures,
                    "Could not remove the attachment after a failed result-attachment upload.",
                    ex
                );
            }
        }
        // Items that were null or are still empty were never stored by this upload, so they are
        // not deleted.
        if (createdOrMaterialized && item is {IsEmpty: false}) {
            try {
                item.Delete();
            }
            catch (Exception ex) {
                RecordCleanupFailure(
                    compensationFailures,
                    "Could not remove the materialized result item after a failed attachment upload.",
                    ex
                );
            }
        }
        if (compensationFailures.Count > 0) {
            compensationFailures.Insert(0, primary);
            throw new AggregateException(
                "The result-attachment upload and its compensation both failed.",
                compensationFailures
            );
        }
        ExceptionDispatchInfo.Capture(primary).Throw();
    }

    /// <summary>
    /// Writes the captured name and remarks back, then rethrows the original error. If restoring
    /// also fails, both errors are raised together in an AggregateException.
    /// </summary>
    private static void RestoreMetadataAfterFailure(
        Attachment attachment,
        TestResultAttachmentMetadataSnapshot snapshot,
        Exception primary
    ) {
        try {
            WebAttachmentMetadataUpdater.Update(
                attachment,
                snapshot.DisplayName,
                snapshot.Remarks
            );
        }
        catch (Exception ex) {
            throw new AggregateException(
                "The result-attachment metadata update and its compensation both failed.",
                primary,
                new InvalidOperationException(
                    "Could not restore result-attachment metadata after a failed update.",
                    ex
                )
            );
        }
        ExceptionDispatchInfo.Capture(primary).Throw();
    }

    /// <summary>
    /// Wraps each cleanup error with a message saying which compensation step failed.
    /// </summary>
    private static void RecordCleanupFailure(
        ICollection<Exception> failures,
        string message,
        Exception cleanupException
    ) => failures.Add(new InvalidOperationException(message, cleanupException));

    /// <summary>
    /// Copies a validation into a mutation result. Update and Delete leave createdResultItem false,
    /// and only Upload's success path sets it.
    /// </summary>
    private static TestResultAttachmentMutationResult Result(
        TestResultAttachmentValidation validation,
        bool createdResultItem = false,
        bool changed = false
    ) => new(
        validation.Code,
        validation.TestRun,
        validation.Variant,
        validation.ResultItem,
        validation.Attachment,
        validation.Message,
        createdResultItem,
        changed
    );
}
