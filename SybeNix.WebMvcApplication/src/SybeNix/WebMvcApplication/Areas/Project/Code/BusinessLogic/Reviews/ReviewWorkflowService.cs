/*
 * Validates and carries out the review workflow for requirement chapters and test cases: starting
 * a review on an item and recording a reviewer's verdict on an item already in review. Callers
 * pass an item kind string and ID. Resolve turns these into the stored object, and CanEdit or
 * CanPerform check the acting user against it. FindTargets and CreateContext give a UI the items
 * and form data for an operation. Start and Perform run the same checks as ValidateStart and
 * ValidatePerform, then write the item's new review fields and a history entry inside
 * ReviewRevisionGuard.Execute.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using ReviewItem = SybeNix.Runtime.Code.BusinessLogic.Reviews.ReviewItem;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews;

/// <summary>
/// Server-enforced actor-aware review target and action validation.
/// </summary>
public sealed class ReviewWorkflowService
{
    private readonly TimeProvider _timeProvider;

    /// <summary>
    /// The optional clock only feeds the ReviewDate of history entries; without one the system
    /// clock is used, so passing a fixed TimeProvider makes those timestamps predictable.
    /// </summary>
    public ReviewWorkflowService(TimeProvider? timeProvider = null)
    {
        _timeProvider = timeProvider ?? TimeProvider.System;
    }

    public const int MaximumQueryLength = 200;
    public const int MaximumCommentLength = 10_000;
    /// <summary>
    /// These two kind strings are the only values Resolve accepts, and KindFromTableName maps the
    /// "ReqChapters" and "TestCases" tables back to them.
    /// </summary>
    public const string RequirementChapterKind = "requirement-chapter";
    public const string TestCaseKind = "test-case";
    /// <summary>
    /// The states offered to the client for a Perform context; TryParsePerformTargetState accepts
    /// exactly these three.
    /// </summary>
    private static readonly string[] PerformTargetStates =
    [
        ReviewItemState.Reviewed.DeclaredName(),
        ReviewItemState.Improved.DeclaredName(),
        ReviewItemState.InReview.DeclaredName()
    ];

    /// <summary>
    /// Candidates are filtered by the trimmed query, ordered by path ignoring case with ID as a
    /// tie-breaker so equal paths keep a fixed order, and capped at maximumCount clamped to 1..200.
    /// For example, 0 yields at most 1 result and 500 at most 200. A disabled review feature or an
    /// inactive user gives an empty list.
    /// </summary>
    public IReadOnlyList<ReviewWorkflowTarget> FindTargets(Runtime.Code.BusinessLogic.Projects.Project project, User user, ReviewWorkflowOperation operation, string? query, int maximumCount = 51)
    {
        if (!project.Settings.ReviewSettings.EnableReview || !user.IsActive) return [];
        var normalizedQuery = NormalizeQuery(query);
        return EnumerateCandidates(project, user, operation)
            .Where(target => Matches(target, normalizedQuery))
            .OrderBy(target => target.Path, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(target => target.Id)
            .Take(Math.Clamp(maximumCount, 1, MaximumQueryLength))
            .ToArray();
    }

    /// <summary>
    /// Returns null instead of an error code whenever the operation is not allowed. For Start, the
    /// user must be able to edit the item and it must not already be in review. For any other
    /// operation, the item must be in the user's to-review list.
    /// </summary>
    public ReviewWorkflowContext? CreateContext(Runtime.Code.BusinessLogic.Projects.Project project, User user, ReviewWorkflowOperation operation, string itemKind, int itemId)
    {
        if (!project.Settings.ReviewSettings.EnableReview || !user.IsActive) return null;
        var target = Resolve(project, itemKind, itemId);
        if (target is null) return null;
        if (operation == ReviewWorkflowOperation.Start)
        {
            if (!CanEdit(project, user, target.Value.Reviewable, target.Value.Item) || target.Value.Reviewable.ReviewState == ReviewItemState.InReview) return null;
        }
        else if (!CanPerform(project, user, target.Value.Reviewable)) return null;
        // Start proposes the item's existing group, or the project default if it has none; other
        // operations show the group already stored on the item.
        var groupId = operation == ReviewWorkflowOperation.Start
            ? ResolveReviewUserGroupId(project, target.Value.Reviewable, null)
            : target.Value.Reviewable.ReviewUserGroupID;
        // The group list goes only to Start contexts and the target states only to Perform
        // contexts. A negative configured minimum comment length is sent as 0. The revision
        // fingerprint can be passed back to Perform as expectedRevisionFingerprint.
        return new ReviewWorkflowContext(
            operation,
            target.Value.Reviewable.ReviewItemID,
            target.Value.Kind,
            target.Value.Reviewable.ReviewItemTableName,
            target.Value.Reviewable.ReviewItemName ?? string.Empty,
            TargetPath(target.Value.Reviewable),
            target.Value.Reviewable.ReviewState.DeclaredName(),
            groupId,
            GetReviewUserGroupName(project, groupId),
            operation == ReviewWorkflowOperation.Start ? GetReviewGroups(project) : [],
            operation == ReviewWorkflowOperation.Perform ? PerformTargetStates : [],
            Math.Max(0, project.Settings.ReviewSettings.ReviewCommentMinCharacters),
            MaximumCommentLength,
            ReviewRevisionGuard.Fingerprint(target.Value.Reviewable));
    }

    public ReviewWorkflowResult Start(Runtime.Code.BusinessLogic.Projects.Project project, User user, string itemKind, int itemId, int? requestedReviewUserGroupId)
    {
        var validation = ValidateStart(project, user, itemKind, itemId, requestedReviewUserGroupId, out var target, out var reviewGroupId);
        if (validation != ReviewWorkflowCode.Succeeded || target is null) return ReviewWorkflowResult.Failure(validation);
        // The previous state is read before the guarded action changes it, so the history entry
        // records the real transition.
        var previous = target.Value.Reviewable.ReviewState;
        var history = CreateHistory(target.Value, user, previous, ReviewItemState.InReview, null);
        ReviewRevisionGuard.Execute(target: target.Value.Reviewable, expectedFingerprint: ReviewRevisionGuard.Fingerprint(target.Value.Reviewable), action: () =>
        {
            target.Value.Reviewable.ReviewStarterUserID = user.ID;
            target.Value.Reviewable.ReviewUserGroupID = reviewGroupId;
            // Starting a review clears the last verdict comment, so a reopened item shows none
            // until the next Perform.
            target.Value.Reviewable.ReviewMostRecentComment = null;
            target.Value.Reviewable.ReviewState = ReviewItemState.InReview;
            target.Value.Item.Store();
            history.Store();
        });
        // Start always reports a change, because validation has already ruled out an item that was
        // in review.
        return ReviewWorkflowResult.Success(target.Value.Item, target.Value.Reviewable, history, true);
    }

    public ReviewWorkflowResult Perform(Runtime.Code.BusinessLogic.Projects.Project project, User user, string itemKind, int itemId, string targetState, string? comment, string? expectedRevisionFingerprint = null)
    {
        var validation = ValidatePerform(project, user, itemKind, itemId, targetState, comment, out var target, out var parsedState, out var normalizedComment);
        if (validation != ReviewWorkflowCode.Succeeded || target is null) return ReviewWorkflowResult.Failure(validation);
        var previous = target.Value.Reviewable.ReviewState;
        var history = CreateHistory(target.Value, user, previous, parsedState, normalizedComment);
        history.BindExpectedRevision(expectedRevisionFingerprint);
        ReviewRevisionGuard.Execute(target: target.Value.Reviewable, expectedFingerprint: expectedRevisionFingerprint, action: () =>
        {
            target.Value.Reviewable.ReviewState = parsedState;
            // The item's most recent comment is the formatted text of the new history entry, not
            // the raw comment.
            target.Value.Reviewable.ReviewMostRecentComment = Runtime.Code.BusinessLogic.Reviews.ReviewController.formatOneItem(history);
            target.Value.Item.Store();
            history.Store();
        });
        // The change flag is false only when the state stays the same and the comment is empty. An
        // example is InReview to InReview with a blank comment while the minimum length is 0.
        return ReviewWorkflowResult.Success(target.Value.Item, target.Value.Reviewable, history, previous != parsedState || normalizedComment.Length > 0);
    }

    /// <summary>
    /// Checks run in a fixed order, and the first failure decides the code: feature, active user,
    /// target lookup, edit right, not already in review, then the group. A group ID of 0, for
    /// example when no default is configured, or an unknown ID gives ReviewGroupNotFound.
    /// </summary>
    public ReviewWorkflowCode ValidateStart(Runtime.Code.BusinessLogic.Projects.Project project, User user, string itemKind, int itemId, int? requestedReviewUserGroupId, out ReviewWorkflowResolvedTarget? target, out int reviewGroupId)
    {
        target = null; reviewGroupId = 0;
        if (!project.Settings.ReviewSettings.EnableReview) return ReviewWorkflowCode.FeatureDisabled;
        if (!user.IsActive) return ReviewWorkflowCode.Denied;
        target = Resolve(project, itemKind, itemId);
        if (target is null) return ReviewWorkflowCode.TargetNotFound;
        if (!CanEdit(project, user, target.Value.Reviewable, target.Value.Item)) return ReviewWorkflowCode.Denied;
        if (target.Value.Reviewable.ReviewState == ReviewItemState.InReview) return ReviewWorkflowCode.AlreadyInReview;
        reviewGroupId = ResolveReviewUserGroupId(project, target.Value.Reviewable, requestedReviewUserGroupId);
        return reviewGroupId > 0 && project.UserManager.GetUserGroupByID(reviewGroupId) is not null ? ReviewWorkflowCode.Succeeded : ReviewWorkflowCode.ReviewGroupNotFound;
    }

    public ReviewWorkflowCode ValidatePerform(Runtime.Code.BusinessLogic.Projects.Project project, User user, string itemKind, int itemId, string targetState, string? comment, out ReviewWorkflowResolvedTarget? target, out ReviewItemState parsedState, out string normalizedComment)
    {
        // The out values are set before any early return. parsedState is only a placeholder until
        // TryParsePerformTargetState succeeds.
        target = null; parsedState = ReviewItemState.InReview; normalizedComment = (comment ?? string.Empty).Trim();
        if (!project.Settings.ReviewSettings.EnableReview) return ReviewWorkflowCode.FeatureDisabled;
        if (!user.IsActive) return ReviewWorkflowCode.Denied;
        target = Resolve(project, itemKind, itemId);
        if (target is null) return ReviewWorkflowCode.TargetNotFound;
        if (!CanPerform(project, user, target.Value.Reviewable)) return ReviewWorkflowCode.Denied;
        if (target.Value.Reviewable.ReviewState != ReviewItemState.InReview) return ReviewWorkflowCode.NotInReview;
        if (!TryParsePerformTargetState(targetState, out parsedState)) return ReviewWorkflowCode.InvalidTargetState;
        return ValidateComment(project.Settings.ReviewSettings.ReviewCommentMinCharacters, comment, out normalizedComment);
    }

    /// <summary>
    /// Enum.TryParse also accepts numeric strings and undefined numbers. The explicit comparison
    /// limits success to Reviewed, InReview or Improved, whatever the input's case.
    /// </summary>
    public static bool TryParsePerformTargetState(string? value, out ReviewItemState state)
        => Enum.TryParse(value, ignoreCase: true, out state)
           && (state == ReviewItemState.Reviewed || state == ReviewItemState.InReview || state == ReviewItemState.Improved);

    /// <summary>
    /// Length is counted after trimming, so a comment of only spaces counts as 0 characters, and a
    /// negative minimum acts as 0. With a minimum of 10, "  short  " trims to 5 characters and
    /// fails as CommentTooShort. Exactly 10,000 characters still passes.
    /// </summary>
    public static ReviewWorkflowCode ValidateComment(int minimumLength, string? comment, out string normalizedComment)
    {
        normalizedComment = (comment ?? string.Empty).Trim();
        if (normalizedComment.Length < Math.Max(0, minimumLength)) return ReviewWorkflowCode.CommentTooShort;
        return normalizedComment.Length <= MaximumCommentLength ? ReviewWorkflowCode.Succeeded : ReviewWorkflowCode.CommentTooLong;
    }

    /// <summary>
    /// Builds an unsaved history entry. ReviewDate is the local wall-clock time from the provider,
    /// and OwningManager is taken from the stored item.
    /// </summary>
    private ReviewItem CreateHistory(ReviewWorkflowResolvedTarget target, User user, ReviewItemState previousState, ReviewItemState state, string? comment)
        => new()
        {
            ObjectID = target.Reviewable.ReviewItemID,
            ObjectType = target.Reviewable.ReviewItemTableName,
            PreviousReviewState = previousState,
            ReviewState = state,
            ReviewComment = comment,
            ReviewDate = _timeProvider.GetLocalNow().DateTime,
            ReviewUserID = user.ID,
            OwningManager = target.Item.OwningManager
        };
    /// <summary>
    /// Non-positive IDs are rejected without a lookup, and so are unknown kinds. The found object
    /// must be both a DBObjectBase and an IReviewable; a missing object also gives null.
    /// </summary>
    public static ReviewWorkflowResolvedTarget? Resolve(Runtime.Code.BusinessLogic.Projects.Project project, string itemKind, int itemId)
    {
        if (itemId <= 0) return null;
        DBObjectBase? item = itemKind switch
        {
            RequirementChapterKind => project.RequirementsManager.GetChapterByID(itemId),
            TestCaseKind => project.TestCaseManager.GetTestCaseByID(itemId),
            _ => null
        };
        return item is not DBObjectBase dbObject || item is not IReviewable reviewable ? null : new(dbObject, reviewable, itemKind);
    }

    /// <summary>
    /// An unknown table gives an empty kind, which Resolve will never match.
    /// </summary>
    public static string KindFromTableName(string? tableName)
        => tableName switch
        {
            "ReqChapters" => RequirementChapterKind,
            "TestCases" => TestCaseKind,
            _ => string.Empty
        };

    /// <summary>
    /// Items from any other table link to the general reviews page.
    /// </summary>
    public static string TargetUrl(IReviewable reviewable)
        => reviewable.ReviewItemTableName switch
        {
            "ReqChapters" => $"/project/requirements/chapter/{reviewable.ReviewItemID}",
            "TestCases" => $"/project/test-library/case/{reviewable.ReviewItemID}",
            _ => "/project/reviews"
        };

    /// <summary>
    /// Groups are ordered by category, then name, then ID, and each is shown as "Category / Name",
    /// or just the name when the category is blank.
    /// </summary>
    public static IReadOnlyList<ReviewWorkflowGroup> GetReviewGroups(Runtime.Code.BusinessLogic.Projects.Project project)
        => project.UserManager.GetAllUserGroups()
            .OrderBy(group => group.UICategoryName)
            .ThenBy(group => group.Name)
            .ThenBy(group => group.ID)
            .Select(group => new ReviewWorkflowGroup(group.ID, FormatReviewUserGroupName(group)))
            .ToArray();

    /// <summary>
    /// Reads the digits right after the first "ID=" in the setting, ignoring case. For example
    /// "Team (ID=17)" gives 17. No "ID=", no digits after it, or a number too large for int gives
    /// 0. NumberStyles.None also rules out a sign or whitespace.
    /// </summary>
    public static int GetDefaultReviewUserGroupId(Runtime.Code.BusinessLogic.Projects.Project project)
    {
        var defaultGroup = project.Settings.ReviewSettings.DefaultReviewUserGroup;
        if (string.IsNullOrWhiteSpace(defaultGroup)) return 0;
        var index = defaultGroup.IndexOf("ID=", StringComparison.OrdinalIgnoreCase);
        if (index < 0) return 0;
        var start = index + 3; var end = start;
        while (end < defaultGroup.Length && char.IsDigit(defaultGroup[end])) end++;
        return int.TryParse(defaultGroup[start..end], NumberStyles.None, CultureInfo.InvariantCulture, out var groupId) ? groupId : 0;
    }

    public static string GetReviewUserGroupName(Runtime.Code.BusinessLogic.Projects.Project project, int userGroupId)
        => (userGroupId > 0 ? project.UserManager.GetUserGroupByID(userGroupId) : null) is { } group ? FormatReviewUserGroupName(group) : string.Empty;

    /// <summary>
    /// The results are produced lazily, so the permission checks run only as FindTargets consumes
    /// them.
    /// </summary>
    private IEnumerable<ReviewWorkflowTarget> EnumerateCandidates(Runtime.Code.BusinessLogic.Projects.Project project, User user, ReviewWorkflowOperation operation)
    {
        // Perform candidates come from the user's to-review list, restricted to items currently in
        // review.
        if (operation == ReviewWorkflowOperation.Perform)
        {
            foreach (var item in project.ReviewManager.GetItemsToReviewForUser(user).Where(item => item.ReviewState == ReviewItemState.InReview))
                yield return ToTarget(item);
            yield break;
        }

        // Start candidates are every chapter, only when requirements are enabled, and every test
        // case that is not in review and that the user may edit.
        if (project.Settings.RequirementsEnabled)
            foreach (var chapter in project.RequirementsManager.GetAllReqChaptersDeepFlat()
                         .Where(chapter => chapter.ReviewState != ReviewItemState.InReview)
                         .Where(chapter => CanEdit(project, user, chapter, chapter)))
                yield return ToTarget(chapter);
        foreach (var testCase in project.TestCaseManager.GetAllTestCasesDeepFlat()
                     .Where(testCase => testCase.ReviewState != ReviewItemState.InReview)
                     .Where(testCase => CanEdit(project, user, testCase, testCase)))
            yield return ToTarget(testCase);
    }

    private static bool CanEdit(Runtime.Code.BusinessLogic.Projects.Project project, User user, IReviewable reviewable, DBObjectBase item)
    {
        // Chapter rights come from the chapter controller. A test case is editable when user
        // management is disabled, when the user is an admin or release manager, or when the user
        // has Change permission on it. Every other reviewable type is refused.
        if (reviewable is ReqChapter chapter) return new ReqChapterUserActionsController(project, user).CanEditReqChapter(chapter);
        return reviewable is TestCase && (project.Settings.IsUserManagementDisabled || user.HasRole(UserRole.Admin, UserRole.ReleaseManager) ||
                                          project.ObjectPermissionManager.HasUserPermissionOnObject(user, (IPermittableObject)item, AllowedObjectPermissions.Change));
    }

    /// <summary>
    /// The user may perform a review only if the item appears in their to-review list. Both ID and
    /// table name must match, so a chapter and a test case with the same ID stay apart.
    /// </summary>
    private static bool CanPerform(Runtime.Code.BusinessLogic.Projects.Project project, User user, IReviewable reviewable)
        => project.ReviewManager.GetItemsToReviewForUser(user, reviewable.ReviewItemTableName)
            .Any(item => item.ReviewItemID == reviewable.ReviewItemID && string.Equals(item.ReviewItemTableName, reviewable.ReviewItemTableName, StringComparison.Ordinal));

    /// <summary>
    /// If a group is requested, a zero or negative value falls back to the project default and a
    /// positive one is used as given. If no group is requested, the item's existing positive group
    /// wins over the default.
    /// </summary>
    private static int ResolveReviewUserGroupId(Runtime.Code.BusinessLogic.Projects.Project project, IReviewable reviewable, int? requestedReviewUserGroupId)
    {
        if (requestedReviewUserGroupId is not null)
        {
            var requested = Math.Max(0, requestedReviewUserGroupId.Value);
            return requested == 0 ? GetDefaultReviewUserGroupId(project) : requested;
        }
        return reviewable.ReviewUserGroupID is > 0 ? reviewable.ReviewUserGroupID : GetDefaultReviewUserGroupId(project);
    }

    private static ReviewWorkflowTarget ToTarget(IReviewable reviewable)
        => new(reviewable.ReviewItemID, KindFromTableName(reviewable.ReviewItemTableName), reviewable.ReviewItemTableName, reviewable.ReviewItemName ?? string.Empty, TargetPath(reviewable), reviewable.ReviewState.DeclaredName());

    /// <summary>
    /// Joins the visual parent path and the name, for example "Chapter A" and "Login" give "Chapter
    /// A / Login"; a blank parent path leaves just the name.
    /// </summary>
    private static string TargetPath(IReviewable reviewable)
        => string.IsNullOrWhiteSpace(reviewable.ReviewItemVisualParentPath) ? (reviewable.ReviewItemName ?? string.Empty) : reviewable.ReviewItemVisualParentPath + " / " + reviewable.ReviewItemName;

    private static string FormatReviewUserGroupName(Runtime.Code.BusinessLogic.UserManagement.UserGroup group)
        => string.IsNullOrWhiteSpace(group.UICategoryName) ? (group.Name ?? string.Empty) : group.UICategoryName + " / " + group.Name;

    /// <summary>
    /// A blank query matches everything. Otherwise the title or path must contain the query
    /// ignoring case, or the ID must equal it exactly, so "42" finds item 42 by ID but "4" does
    /// not.
    /// </summary>
    private static bool Matches(ReviewWorkflowTarget target, string? query)
        => string.IsNullOrWhiteSpace(query) || target.Title.Contains(query, StringComparison.CurrentCultureIgnoreCase) ||
           target.Path.Contains(query, StringComparison.CurrentCultureIgnoreCase) ||
           target.Id.ToString(CultureInfo.InvariantCulture).Equals(query, StringComparison.Ordinal);

    /// <summary>
    /// A null query stays null. Anything else is trimmed and cut to its first 200 characters, so a
    /// 250-character query keeps only 200.
    /// </summary>
    private static string? NormalizeQuery(string? query)
    {
        var value = query?.Trim();
        return value?.Length <= MaximumQueryLength ? value : value?[..MaximumQueryLength];
    }
}
