/*
 * Reads and saves which user group reviews a requirement chapter. Read requires both requirements
 * and reviews to be enabled, loads the chapter and requires update rights on it. Save holds a lock
 * on the chapter and an edit transaction, re-runs Read, and then applies optimistic checks. The
 * chapter's review-settings fingerprint must equal the caller's expected value and, when given,
 * the group fingerprint must match as well. Save stores only a real change but commits on every
 * successful path.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

/// <summary>Reads and saves the review user group of a requirement chapter.</summary>
internal static class RequirementReviewSettingsService
{
    /// <summary>
    /// A single shared instance, used here only for its CanUpdate permission check.
    /// </summary>
    private static readonly RequirementStructureService Requirements = new();

    internal static (RequirementReviewSettingsCode Code, ReqChapter? Chapter) Read(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        int itemId)
    {
        if (!project.Settings.RequirementsEnabled
            || !project.Settings.ReviewSettings.EnableReview)
        {
            return (RequirementReviewSettingsCode.Disabled, null);
        }
        var chapter = project.RequirementsManager.GetChapterByID(
            itemId, DataCacheUsage.WriteCacheOnly);
        if (chapter is null)
        {
            return (RequirementReviewSettingsCode.NotFound, null);
        }
        return Requirements.CanUpdate(project, user, chapter)
            ? (RequirementReviewSettingsCode.Succeeded, chapter)
            : (RequirementReviewSettingsCode.Denied, null);
    }
    /// <summary>
    /// Group 0 stands for the project's default review group. It resolves to the default group's
    /// fingerprint, to "missing:&lt;id&gt;" if that group no longer exists, or to an empty string
    /// when no default is set. Any other id gives "uniqueId|name|category", or null when the group
    /// is absent, which Save reports as InvalidGroup.
    /// </summary>
    internal static string? GroupFingerprint(
        Runtime.Code.BusinessLogic.Projects.Project project,
        int groupId)
    {
        if (groupId == 0)
        {
            int defaultGroupId = ReviewWorkflowService.GetDefaultReviewUserGroupId(project);
            return defaultGroupId == 0
                ? string.Empty
                : GroupFingerprint(project, defaultGroupId) ?? $"missing:{defaultGroupId}";
        }
        return project.UserManager.GetUserGroupByID(groupId) is { } group
            ? $"{group.UniqueID:D}|{group.Name}|{group.UICategoryName}"
            : null;
    }

    internal static (RequirementReviewSettingsCode Code, ReqChapter? Chapter, string? BasicsFingerprint, bool Changed) Save(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        ReqChapter chapter,
        int groupId,
        string? expected,
        string? expectedGroup = null)
    {
        // The lock and transaction wrap both the re-read and the store, so the checks and the
        // write see the same state. Every early return leaves without calling Commit.
        using (project.LockManager.LockForStatelessOperation(chapter))
        using (var edit = new TestLibraryEditTransaction(project))
        {
            // Read is repeated inside the lock because the chapter or the user's rights may have
            // changed since the caller's own Read.
            var current = Read(project, user, chapter.ID);
            var code = current.Code;
            var after = current.Chapter;
            if (after is null)
            {
                return (code, null, null, false);
            }
            // A different UniqueID under the same ID means the chapter was replaced, so it is
            // reported as NotFound.
            if (after.UniqueID != chapter.UniqueID)
            {
                return (RequirementReviewSettingsCode.NotFound, null, null, false);
            }
            if (!string.Equals(RequirementStructureService.ReadReviewSettingsEditFingerprint(after), expected, StringComparison.Ordinal))
            {
                return (RequirementReviewSettingsCode.Conflict, after, null, false);
            }
            // The group comparison comes before the null check, so a missing group paired with a
            // non-null expectedGroup yields Conflict rather than InvalidGroup.
            string? fingerprint = GroupFingerprint(project, groupId);
            if (expectedGroup is not null
                && !string.Equals(fingerprint, expectedGroup, StringComparison.Ordinal))
            {
                return (RequirementReviewSettingsCode.Conflict, after, null, false);
            }
            if (fingerprint is null)
            {
                return (RequirementReviewSettingsCode.InvalidGroup, null, null, false);
            }
            // Captured before the store and returned to the caller; it is also passed to Store as
            // the expected edit fingerprint.
            string basicsFingerprint = after.BasicsEditFingerprint;
            Runtime.Code.BusinessLogic.Reviews.IReviewable reviewable = after;
            // Setting the same group stores nothing, but the transaction is still committed and
            // Changed is false.
            bool changed = reviewable.ReviewUserGroupID != groupId;
            if (changed)
            {
                reviewable.ReviewUserGroupID = groupId;
                // Changing the group clears the most recent review comment.
                reviewable.ReviewMostRecentComment = null;
                after.Store(new SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectStoreOptions
                {
                    ExpectedEditFingerprint = basicsFingerprint
                });
                // Reloads so the returned chapter reflects the stored state, keeping the edited
                // instance if the reload returns null.
                after = project.RequirementsManager.GetChapterByID(
                    chapter.ID, DataCacheUsage.WriteCacheOnly) ?? after;
            }
            edit.Commit();
            return (RequirementReviewSettingsCode.Succeeded, after, basicsFingerprint, changed);
        }
    }
}
