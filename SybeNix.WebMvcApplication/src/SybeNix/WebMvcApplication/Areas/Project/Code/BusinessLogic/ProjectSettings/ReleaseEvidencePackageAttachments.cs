/*
 * Lists and reads files attached to test result items that a release comparison recorded. The
 * comparison's base and target entries, grouped by result item id, form the only scope. A result
 * item counts only if its planned case, variant and run match a recorded entry and the user can
 * view that run and planned case. Its file must also resolve under the project's managed
 * attachment folder. List skips anything that fails and stops at the cap. Read and ReadMetadata
 * throw on the first bad id, and Read splits one byte budget across all selected files.
 */
using Ralvenor.VoyagerLibrary.Core.Logging;
using RuntimeWebMain.AI.ProjectKnowledge.Content;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ReleaseEvidence;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Resolves release evidence attachments exclusively through server-side release result identity.
/// </summary>
internal static class ReleaseEvidencePackageAttachments
{
    /// <summary>
    /// Maximum number of attachments listed per release comparison.
    /// </summary>
    internal const int MaximumListedAttachments = 200;

    /// <summary>
    /// Lists attachment metadata only.
    /// </summary>
    internal static IReadOnlyList<ReleaseEvidenceAttachment> List(
        Project project,
        User user,
        ProjectReleaseComparisonResult result)
    {
        // Throws before any work if the comparison or user does not belong to this project.
        var resultsById = RecordedResults(project, user, result);
        var runTree = new TestRunTreeController(project, user);
        var plannedTree = new PlannedTestCaseTreeController(project, user);
        var attachments = new List<ReleaseEvidenceAttachment>();
        // Sorting by result item id, and attachments by id below, fixes the order, so the cap
        // always cuts the sequence at the same point.
        foreach (var recorded in resultsById.OrderBy(entries => entries.Key))
        {
            var owner = ResolveOwner(project, recorded.Key, recorded);
            if (owner is null
                || !runTree.CanViewTestRun(owner.Value.Run)
                || !plannedTree.CanViewPlannedTestCase(owner.Value.Case))
            {
                // Unresolvable or hidden results are skipped silently here, whereas
                // ResolveSelected throws for the same cases.
                continue;
            }
            foreach (var attachment in owner.Value.Result.Attachments.OrderBy(a => a.ID))
            {
                if (ManagedFile(project, owner.Value.Result, attachment) is null)
                {
                    continue;
                }
                // Only metadata is collected; no file is opened here.
                attachments.Add(Metadata(attachment));
                if (attachments.Count == MaximumListedAttachments)
                {
                    return attachments;
                }
            }
        }
        return attachments;
    }

    /// <summary>
    /// Returns the selected attachments with their bytes, throwing instead of returning a partial
    /// package when any id is unavailable, forbidden or over budget.
    /// </summary>
    internal static IReadOnlyList<ReleaseEvidenceAttachmentFile> Read(
        Project project,
        User user,
        ProjectReleaseComparisonResult result,
        IReadOnlyList<int> ids,
        int maximumBytes,
        CancellationToken cancellationToken)
    {
        // Zero is allowed, but then only empty files can be read.
        ArgumentOutOfRangeException.ThrowIfNegative(maximumBytes);
        var files = new List<ReleaseEvidenceAttachmentFile>(ids.Count);
        // One 64 KiB buffer is reused for every file.
        var buffer = new byte[64 * 1024];
        var remaining = maximumBytes;
        // ResolveSelected is lazy, so each id is validated just before its file is read, and a bad
        // later id throws after earlier files were already read into memory.
        foreach (var authorised in ResolveSelected(project, user, result, ids, cancellationToken))
        {
            var attachment = authorised.Metadata;
            var file = authorised.File;
            // The budget carries across files: with maximumBytes 100, a 60-byte file leaves 40,
            // and a following 50-byte file throws EvidencePackageTooLarge.
            var bytes = ReadFile(file, attachment.Id, remaining, buffer, cancellationToken);
            remaining -= bytes.Length;
            files.Add(new ReleaseEvidenceAttachmentFile(attachment, bytes));
        }
        return files;
    }

    /// <summary>
    /// ToArray forces every id through validation, so metadata comes back only when all ids pass;
    /// an empty id list yields an empty array.
    /// </summary>
    internal static IReadOnlyList<ReleaseEvidenceAttachment> ReadMetadata(
        Project project,
        User user,
        ProjectReleaseComparisonResult result,
        IReadOnlyList<int> ids,
        CancellationToken cancellationToken)
        => ResolveSelected(project, user, result, ids, cancellationToken)
            .Select(item => item.Metadata).ToArray();

    /// <summary>
    /// Yields one validated attachment and file per requested id, in request order.
    /// </summary>
    private static IEnumerable<(ReleaseEvidenceAttachment Metadata, FileInfo File)> ResolveSelected(
        Project project,
        User user,
        ProjectReleaseComparisonResult result,
        IReadOnlyList<int> ids,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var scope = RecordedResults(project, user, result);
        var runTree = new TestRunTreeController(project, user);
        var plannedTree = new PlannedTestCaseTreeController(project, user);
        // Duplicate ids are rejected outright, using the same error code as an unavailable
        // attachment.
        if (ids.Distinct().Count() != ids.Count)
        {
            throw new ReleaseReviewConflictException("EvidenceAttachmentUnavailable");
        }
        foreach (var id in ids)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // A missing, dynamically linked or out-of-scope attachment gets the same conflict
            // error as an unresolvable owner; only failed view permissions raise
            // UnauthorizedAccessException.
            var attachment = project.AttachmentManager.GetAttachmentByID(id);
            (
                PlannedTestCaseResultItem Result,
                PlannedTestCase Case,
                TestRun Run
            )? owner = attachment is null || attachment.IsDynamicallyLinked || !scope.Contains(attachment.ObjectID)
                ? null
                : ResolveOwner(project, attachment.ObjectID, scope[attachment.ObjectID]);
            if (owner is null)
            {
                throw new ReleaseReviewConflictException("EvidenceAttachmentUnavailable");
            }
            if (!runTree.CanViewTestRun(owner.Value.Run) || !plannedTree.CanViewPlannedTestCase(owner.Value.Case))
            {
                throw new UnauthorizedAccessException("ReleaseSnapshotForbidden");
            }
            // The null-forgiving use is sound because owner would be null had attachment been
            // null.
            var file = ManagedFile(project, owner.Value.Result, attachment!)
                ?? throw new ReleaseReviewConflictException("EvidenceAttachmentUnavailable");
            yield return (Metadata(attachment!), file);
        }
    }

    /// <summary>
    /// Groups recorded entries by result item id after checking that both snapshots and the user
    /// belong to this project instance and that the user is active.
    /// </summary>
    private static ILookup<int, ProjectReleaseComparisonEntry> RecordedResults(
        Project project,
        User user,
        ProjectReleaseComparisonResult result)
    {
        if (result.Base.ProjectId != project.UniqueID || result.Target.ProjectId != project.UniqueID
            || !ReferenceEquals(user.Project, project) || !user.IsActive)
        {
            throw new UnauthorizedAccessException("ReleaseSnapshotForbidden");
        }
        // Entries with any non-positive id are dropped. A result item recorded in both base and
        // target has two entries under one key.
        return result.Base.Entries.Concat(result.Target.Entries)
            .Where(entry => entry.Execution.ResultItemId > 0
                && entry.TestRunId > 0
                && entry.PlannedTestCaseId > 0
                && entry.PlannedVariantId > 0)
            .ToLookup(entry => entry.Execution.ResultItemId);
    }

    /// <summary>
    /// Confirms the result item exists in this project instance and that its planned case has a
    /// run. Its variant must belong to that planned case. At least one recorded entry must match
    /// the planned case, variant and run ids, so a recorded item id alone is not enough.
    /// </summary>
    private static (
        PlannedTestCaseResultItem Result,
        PlannedTestCase Case,
        TestRun Run
    )? ResolveOwner(
        Project project,
        int ownerId,
        IEnumerable<ProjectReleaseComparisonEntry> entries)
    {
        var result = project.TestRunManager.GetPlannedTestCaseResultItemByID(ownerId);
        PlannedTestCase? planned = result?.PlannedTestCase;
        if (planned is null
            || planned.TestRun is not { } run
            || !ReferenceEquals(result!.Project, project)
            || result.PlannedTestCaseVariant is not { } variant
            || variant.PlannedTestCaseID != planned.ID
            || !entries.Any(entry =>
                entry.PlannedTestCaseId == planned.ID
                && entry.PlannedVariantId == variant.ID
                && entry.TestRunId == run.ID))
        {
            return null;
        }
        return (result, planned, run);
    }

    /// <summary>
    /// Accepts only attachments stored directly on this result item, where ObjectID and ObjectType
    /// match ordinally. The file name must not be empty or contain any invalid file-name character.
    /// </summary>
    private static FileInfo? ManagedFile(Project project, PlannedTestCaseResultItem owner, Attachment attachment)
    {
        // Release evidence deliberately excludes internal dynamic links.
        if (attachment.IsDynamicallyLinked
            || attachment.ObjectID != owner.ID
            || !string.Equals(attachment.ObjectType, owner.TableName, StringComparison.Ordinal)
            || string.IsNullOrEmpty(attachment.FileName)
            || attachment.FileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
        {
            return null;
        }
        // The candidate path is BaseFolderPath/Attachments/TableName/FileName; the final accept or
        // reject comes from ProjectContentPathPolicy.IsSafeManagedFile.
        var managedRoot = Path.Combine(project.BaseFolderPath.FullName, "Attachments");
        var candidate = Path.Combine(managedRoot, owner.TableName, attachment.FileName);
        return ProjectContentPathPolicy.IsSafeManagedFile(managedRoot, candidate)
            ? new FileInfo(candidate)
            : null;
    }

    private static ReleaseEvidenceAttachment Metadata(Attachment attachment)
    {
        // A blank export name falls back to an id-based name, e.g. attachment 17 becomes
        // "attachment-17"; the last field is the owning result item id.
        var export = attachment.GetExportFileName();
        return new(
            attachment.ID,
            string.IsNullOrWhiteSpace(export) ? $"attachment-{attachment.ID}" : export,
            attachment.ObjectID);
    }

    /// <summary>
    /// Reads a whole file within the remaining budget, so a file larger than the remaining budget
    /// is never partly included.
    /// </summary>
    private static byte[] ReadFile(FileInfo file, int attachmentId, int remaining, byte[] buffer, CancellationToken cancellationToken)
    {
        try
        {
            using var stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
            var length = stream.Length;
            // An oversized file is rejected from its reported length before any bytes are read.
            if (length > remaining)
            {
                // Snapshot evidence is intentionally bounded; never include a partial leading prefix.
                throw new ReleaseReviewConflictException("EvidencePackageTooLarge");
            }
            // The cast cannot overflow because length is at most remaining, which is an int.
            using var output = new MemoryStream((int)length);
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Each read asks for at most remaining + 1 bytes, so growth after the length check
                // is caught. With remaining 10, an 11-byte read throws. The long arithmetic keeps
                // remaining + 1 from overflowing at int.MaxValue.
                var read = stream.Read(buffer.AsSpan(0, (int)Math.Min(buffer.Length, remaining + 1L)));
                if (read == 0)
                {
                    break;
                }
                if (read > remaining)
                {
                    throw new ReleaseReviewConflictException("EvidencePackageTooLarge");
                }
                output.Write(buffer, 0, read);
                // This remaining is local; Read subtracts the returned length from its own copy.
                remaining -= read;
            }
            return output.ToArray();
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            // Only I/O and access errors are logged and turned into the unavailable conflict;
            // cancellation propagates unchanged.
            LogCentral.Current.Warn(exception, $"Release evidence attachment {attachmentId} could not be read.");
            throw new ReleaseReviewConflictException("EvidenceAttachmentUnavailable");
        }
    }
}
