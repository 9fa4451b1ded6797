/*
 * Authorizes and serves threaded comments, plus a merged activity feed, for four kinds of project
 * object: test cases, requirement chapters, test runs and run results. Each public entry point
 * first refreshes cached access data, then resolves the target to its domain object through the
 * matching tree controller's view check; a null resolution means denial. Reads page comments
 * newest first from the ObjectComments table and merge comment events with revisions, finished
 * results, review assignments and run handovers. Writes check access again inside a
 * ReleaseReviewTransaction, make Add repeatable through a caller-supplied id and a content hash,
 * and make Remove update the row's state instead of deleting it.
 */
using System.Collections.Concurrent;
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.Comments;

/// <summary>
/// Server-authorizing service for comments and derived object activity.
/// </summary>
public static class ObjectCommentService
{
    /// <summary>
    /// Checked against the untrimmed text in UTF-16 characters, before Add trims it.
    /// </summary>
    public const int MaximumMarkdownLength = 16000;
    /// <summary>
    /// Queries fetch PageSize + 1 rows, and the extra row only signals that another page exists.
    /// </summary>
    public const int PageSize = 25;
    /// <summary>
    /// Caps both the comment offset and the activity offset, so a TOP clause never asks for more
    /// than 10026 rows.
    /// </summary>
    public const int MaximumOffset = 10000;
    /// <summary>
    /// A comment removed within this span after creation becomes Deleted, and later ones become
    /// Withdrawn.
    /// </summary>
    public static readonly TimeSpan DeleteWindow = TimeSpan.FromMinutes(15);

    /// <summary>
    /// Values stored in the State column; the SQL below also uses the literal 2, which must stay
    /// equal to Deleted.
    /// </summary>
    private const int Visible = 0;
    private const int Withdrawn = 1;
    private const int Deleted = 2;
    private const string TargetFilter = "[ObjectKind]=@kind AND [ObjectID]=@object";
    /// <summary>
    /// Keeps every non-deleted row, plus deleted rows that still have a reply pointing at them
    /// through ParentID, so a reply thread keeps its parent placeholder.
    /// </summary>
    private const string VisibleInThread =
        "([State]<>2 OR EXISTS (SELECT [ID] FROM [ObjectComments] [child] WHERE [child].[ParentID]=[ObjectComments].[ID]))";

    /// <summary>
    /// ID breaks ties between equal ticks so paging order is stable, and the anchor count in Read
    /// uses the same ordering.
    /// </summary>
    private const string Order = " ORDER BY [CreatedTicksUtc] DESC,[ID] DESC";

    /// <summary>
    /// Returns whether the user may read the target's comments and activity.
    /// </summary>
    public static bool CanRead(Project project, User user, ObjectCommentTarget target)
    {
        // Unlike the other entry points, this does not consult CommentsEnabled, so it can return
        // true while comments are switched off.
        RefreshAccess(project);
        return Resolve(project, user, target) != null;
    }

    /// <summary>
    /// Returns whether the user may mention another active user for the target.
    /// </summary>
    public static bool CanMention(Project project, User user, ObjectCommentTarget target, int userId)
    {
        RefreshAccess(project);
        // Throws when comments are disabled or the caller cannot read the target, before the
        // candidate is looked at.
        DemandAccess(project, user, target);
        if (userId == user.ID)
        {
            return false;
        }
        // The candidate must exist, be active and pass the same target resolution, so only people
        // who can read the target can be mentioned.
        var candidate = project.UserManager.GetUserByID(userId);
        return candidate != null && candidate.IsActive && Resolve(project, candidate, target) != null;
    }

    /// <summary>
    /// Returns at most fifteen active visible people for the target.
    /// </summary>
    public static IReadOnlyList<ObjectCommentPerson> Suggest(Project project, User user, ObjectCommentTarget target, string query)
    {
        RefreshAccess(project);
        DemandAccess(project, user, target);
        // The length limit applies before trimming; an empty query after trimming matches every
        // active user, because Contains with an empty string is true.
        if (query == null || query.Length > 100)
        {
            throw new ArgumentException("Invalid mention query.");
        }
        query = query.Trim();
        // Sorting happens before the permission filter, so Take(15) keeps the alphabetically first
        // permitted users, and Resolve runs lazily only until fifteen are found.
        return project.UserManager.GetAllUsers()
            .Where(candidate => candidate.ID != user.ID && candidate.IsActive &&
                (candidate.NameIntelli.Contains(query, StringComparison.CurrentCultureIgnoreCase) ||
                 candidate.SamName?.Contains(query, StringComparison.OrdinalIgnoreCase) == true))
            .OrderBy(candidate => candidate.NameIntelli, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(candidate => candidate.ID)
            .Where(candidate => Resolve(project, candidate, target) != null)
            .Take(15)
            .Select(candidate => new ObjectCommentPerson(candidate.ID, candidate.NameIntelli, candidate.SamName ?? ""))
            .ToArray();
    }

    /// <summary>
    /// Invalidates the listed cached data sets and clears the object permission cache, so the next
    /// permission decision reads current data; callers run it before checks and again inside write
    /// transactions.
    /// </summary>
    internal static void RefreshAccess(Project project)
    {
        var cacheManager = project.DataQuerier.CacheManager;
        if (cacheManager != null)
        {
            cacheManager.InvalidateData(["Users", "UserMemberships", "UserGroups", "ObjectPermissions",
                "TestCases", "ReqChapters", "TestRuns", "RunnableTestCases", "RunnableTestCaseResultItems"]);
        }
        ((IActivatableCache)project.ObjectPermissionManager).ClearCache();
    }

    /// <summary>
    /// Returns the resolved domain object for later use; a disabled comments setting skips
    /// resolution and denies.
    /// </summary>
    private static object DemandAccess(Project project, User user, ObjectCommentTarget target)
    {
        var resolved = project.Settings.CommentsEnabled ? Resolve(project, user, target) : null;
        return resolved ?? throw new UnauthorizedAccessException();
    }

    /// <summary>
    /// Beyond read access, writing is refused when the run, or the run behind a result's planned
    /// test case, has a vendor import source.
    /// </summary>
    private static void DemandWriteAccess(Project project, User user, ObjectCommentTarget target)
    {
        var resolved = DemandAccess(project, user, target);
        var run = resolved as TestRun
            ?? (resolved as PlannedTestCaseResultItem)?.PlannedTestCase?.TestRun;
        if (run?.VendorImportSource != null)
        {
            throw new UnauthorizedAccessException();
        }
    }

    /// <summary>
    /// Returns null when the resolved object is not a DBObjectBase, as well as when access is
    /// denied.
    /// </summary>
    internal static DBObjectBase? ResolveForNotifications(Project project, User user, ObjectCommentTarget target)
    {
        return Resolve(project, user, target) as DBObjectBase;
    }

    /// <summary>
    /// Rejects null targets, non-positive ids and users whose Project is a different instance by
    /// reference, then reloads the user by ID and denies inactive users or those whose UniqueID
    /// differs from the stored one.
    /// </summary>
    private static object? Resolve(Project project, User user, ObjectCommentTarget target)
    {
        if (target == null || target.Id < 1 || user == null || user.ID < 1 || !ReferenceEquals(user.Project, project))
        {
            return null;
        }
        var currentUser = project.UserManager.GetUserByID(user.ID);
        if (currentUser == null || !currentUser.IsActive || currentUser.UniqueID != user.UniqueID)
        {
            return null;
        }
        // The Kind string picks the lookup, and any unknown kind resolves to null, which callers
        // treat as denial.
        switch (target.Kind)
        {
            case "test-case":
                var testCase = project.TestCaseManager.GetTestCaseByID(target.Id);
                // The reloaded currentUser, not the caller's object, is passed to every tree
                // controller.
                return testCase != null && testCase.ID > 0 &&
                    new SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers.TestCaseTreeController(
                        project,
                        currentUser).CanViewTestCase(testCase)
                    ? testCase
                    : null;
            case "requirement":
                if (!project.Settings.RequirementsEnabled)
                {
                    return null;
                }
                // DataCacheUsage.None makes this chapter lookup skip the data cache.
                var requirement = project.RequirementsManager.GetChapterByID(target.Id, Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.None);
                return requirement != null && requirement.ID > 0 &&
                    new SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers.ReqChapterTreeController(
                        project,
                        currentUser).CanViewChapter(requirement)
                    ? requirement
                    : null;
            case "run":
                var run = project.TestRunManager.GetTestRunByID(target.Id);
                // A run counts only if the user can view the test plan root, the run's plan and
                // the run itself.
                return run != null && run.ID > 0 && CanReadRun(project, currentUser, run) ? run : null;
            case "result":
                var result = project.TestRunManager.GetPlannedTestCaseResultItemByID(target.Id);
                return result != null && result.ID > 0 && CanReadResult(project, currentUser, result) ? result : null;
            default:
                return null;
        }
    }

    /// <summary>
    /// All three view checks must pass, and a plan with a non-positive ID fails the pattern.
    /// </summary>
    private static bool CanReadRun(Project project, User user, TestRun run)
    {
        return new RootNodeTreeController(project, user).CanViewTestPlanRoot() &&
            run.TestPlan is { ID: > 0 } plan &&
            new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers.TestPlanTreeController(
                project,
                user).CanViewTestPlan(plan) &&
            new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers.TestRunTreeController(
                project,
                user).CanViewTestRun(run);
    }

    /// <summary>
    /// Requires a planned test case and its run, each with a positive ID, then run readability and
    /// the planned case's own view check.
    /// </summary>
    private static bool CanReadResult(Project project, User user, PlannedTestCaseResultItem result)
    {
        return result.PlannedTestCase is { ID: > 0 } plannedTestCase &&
            plannedTestCase.TestRun is { ID: > 0 } run &&
            CanReadRun(project, user, run) &&
            new PlannedTestCaseTreeController(project, user).CanViewPlannedTestCase(plannedTestCase);
    }

    /// <summary>
    /// Each source returns at most offset + PageSize + 1 newest items, which is enough for the
    /// merged page after skipping; for offset 25 each source yields up to 51 items, and the merge
    /// keeps positions 25 to 50.
    /// </summary>
    private static ObjectCommentActivity[] Activity(Project project, User user, ObjectCommentTarget target, object resolved, int offset)
    {
        var takeCount = offset + PageSize + 1;
        // Uses State<>2 rather than VisibleInThread, so deleted comments never appear here even
        // when they have replies; withdrawn ones appear as "withdrawn".
        var events = Rows(project, $"SELECT TOP {takeCount} [AuthorID],[AuthorName],[CreatedTicksUtc],[State] FROM [ObjectComments] WHERE " +
            "[ObjectKind]=@kind AND [ObjectID]=@object AND [State]<>2 ORDER BY [CreatedTicksUtc] DESC,[ID] DESC",
            ("@kind", target.Kind), ("@object", target.Id))
            .Select(row => new ObjectCommentActivity(Convert.ToInt32(row["State"]) == Withdrawn ? "withdrawn" : "comment",
                Convert.ToInt32(row["AuthorID"]), (string)row["AuthorName"], UtcFromRow(row))).ToList();
        // A test case also contributes its revisions and the finished results of planned test
        // cases built from it.
        if (resolved is TestCase testCase)
        {
            // The stored CreatedUtc value is only marked as UTC, not converted.
            events.AddRange(Rows(project, $"SELECT TOP {takeCount} [CreatedByUserID],[CreatedByName],[CreatedUtc] FROM [TestCaseRevisions] " +
                "WHERE [TestCaseID]=@id ORDER BY [CreatedUtc] DESC,[RevisionNumber] DESC", ("@id", target.Id))
                .Select(row => new ObjectCommentActivity("version", Convert.ToInt32(row["CreatedByUserID"]),
                    (string)row["CreatedByName"], DateTime.SpecifyKind((DateTime)row["CreatedUtc"], DateTimeKind.Utc))));
            events.AddRange(Results(project, user, "[TestCaseID]", testCase.ID, takeCount));
        }
        // Only transitions into ForReview from another state, with a reviewer and a real date,
        // count as assignments; the reviewer's current name is looked up, or left empty if the
        // user is gone.
        if (resolved is IReviewable && project.Settings.ReviewSettings.EnableReview)
        {
            events.AddRange(project.ReviewManager.GetReviewItems((IReviewable)resolved)
                .Where(item => item.ReviewState == ReviewItemState.ForReview && item.PreviousReviewState != ReviewItemState.ForReview &&
                    item.ReviewUserID > 0 && item.ReviewDate != DateTime.MinValue)
                .OrderByDescending(item => item.ReviewDate).ThenByDescending(item => item.ID).Take(takeCount)
                .Select(item => new ObjectCommentActivity("assignment", item.ReviewUserID,
                    project.UserManager.GetUserByID(item.ReviewUserID)?.NameIntelli ?? "", item.ReviewDate.ToUniversalTime())));
        }
        // A run contributes its own finished results and its handover history.
        if (resolved is TestRun runSource)
        {
            events.AddRange(Results(project, user, "[TestRunID]", runSource.ID, takeCount));
            events.AddRange(RunHandoverService.ReadHistory(project, user, runSource.ID).Take(takeCount)
                .Select(item => new ObjectCommentActivity("assignment", item.RecipientId, item.RecipientName, item.HandedOverUtc)));
        }
        // A single result adds its own finish event unless DateFinished is DateTime.MinValue.
        if (resolved is PlannedTestCaseResultItem resultSource && resultSource.DateFinished != DateTime.MinValue)
        {
            events.Add(new ObjectCommentActivity("result", resultSource.TestingUser?.ID ?? 0,
                resultSource.TestingUser?.NameIntelli ?? "", resultSource.DateFinished.ToUniversalTime()));
        }
        // Newest first, with Kind compared ordinally and then ActorId, so events sharing a
        // timestamp keep a fixed order.
        return events.OrderByDescending(item => item.OccurredUtc).ThenBy(item => item.Kind, StringComparer.Ordinal)
            .ThenBy(item => item.ActorId).Skip(offset).Take(PageSize + 1).ToArray();
    }

    /// <summary>
    /// The SQL has no TOP, so rows are read newest first and filtered in memory; the selector is a
    /// column name placed straight into the SQL, and every call here passes a constant.
    /// </summary>
    private static IEnumerable<ObjectCommentActivity> Results(Project project, User user, string selector, int id, int count)
    {
        // Caches one permission decision per planned test case, so several results of one case run
        // the controller checks once.
        var permissions = new Dictionary<int, bool>();
        var plannedTree = new PlannedTestCaseTreeController(project, user);
        foreach (var row in Rows(project,
            "SELECT [RunnableTestCaseID],[DateFinished],[TestingUserSamName] FROM [RunnableTestCaseResultItems] " +
            "WHERE [DateFinished] IS NOT NULL AND [RunnableTestCaseID] IN (SELECT [ID] FROM [RunnableTestCases] WHERE " + selector + "=@id) " +
            "ORDER BY [DateFinished] DESC,[ID] DESC", ("@id", id)))
        {
            var plannedTestCaseId = Convert.ToInt32(row["RunnableTestCaseID"]);
            if (!permissions.TryGetValue(plannedTestCaseId, out var can))
            {
                can = project.TestRunManager.GetPlannedTestCaseByID(plannedTestCaseId) is { ID: > 0 } plannedTestCase &&
                    plannedTestCase.TestRun is { ID: > 0 } plannedTestRun && CanReadRun(project, user, plannedTestRun) &&
                    plannedTree.CanViewPlannedTestCase(plannedTestCase);
                permissions[plannedTestCaseId] = can;
            }
            // Results the user may not see, or whose DateFinished is DateTime.MinValue, neither
            // yield nor count toward the limit.
            if (can && (DateTime)row["DateFinished"] != DateTime.MinValue)
            {
                // The actor is matched by SamName; an unknown name yields actor ID 0 and an empty
                // name.
                var testingUser = project.UserManager.GetUserBySamName(Convert.ToString(row["TestingUserSamName"])!);
                yield return new ObjectCommentActivity("result", testingUser?.ID ?? 0,
                    testingUser?.NameIntelli ?? "", ((DateTime)row["DateFinished"]).ToUniversalTime());
                // The count starts at offset + PageSize + 1, so it is always positive and reaching
                // zero ends the sequence.
                if (--count == 0)
                {
                    yield break;
                }
            }
        }
    }

    /// <summary>
    /// Reads comments visible to the user.
    /// </summary>
    public static ObjectCommentPage Read(Project project, User user, ObjectCommentTarget target, int offset = 0, Guid? anchor = null, int activityOffset = 0)
    {
        RefreshAccess(project);
        var resolved = DemandAccess(project, user, target);
        // Both offsets must lie within 0 to MaximumOffset; the exception names offset even when
        // activityOffset is the bad one.
        if (offset is < 0 or > MaximumOffset || activityOffset is < 0 or > MaximumOffset)
        {
            throw new ArgumentOutOfRangeException(nameof(offset));
        }
        // Without the table a read returns an empty page with no next offsets, while Add and
        // Remove throw instead.
        if (!HasCommentTable(project))
        {
            return new ObjectCommentPage([], [], null, null);
        }
        // An anchor that is not found or not visible in the thread leaves the requested offset
        // unchanged.
        if (anchor is { } requestedAnchor)
        {
            var anchoredRow = Rows(project, "SELECT * FROM [ObjectComments] WHERE [ObjectKind]=@kind AND [ObjectID]=@object " +
                "AND " + VisibleInThread + " AND [ID]=@id", ("@kind", target.Kind), ("@object", target.Id), ("@id", requestedAnchor.ToString("D"))).SingleOrDefault();
            if (anchoredRow != null)
            {
                // Counts comments that sort before the anchor in the same order, meaning newer
                // ticks or equal ticks with a greater ID.
                var newerCount = Convert.ToInt32(project.DataQuerier.ExecuteValue("SELECT COUNT(*) FROM [ObjectComments] " +
                    "WHERE [ObjectKind]=@kind AND [ObjectID]=@object AND " + VisibleInThread +
                    " AND ([CreatedTicksUtc]>@ticks OR ([CreatedTicksUtc]=@ticks AND [ID]>@id))",
                    project.DataQuerier.CreateParameterCollection(
                        project.DataQuerier.CreateParameter("@kind", target.Kind),
                        project.DataQuerier.CreateParameter("@object", target.Id),
                        project.DataQuerier.CreateParameter("@ticks", anchoredRow["CreatedTicksUtc"]),
                        project.DataQuerier.CreateParameter("@id", requestedAnchor.ToString("D")))));
                // If the anchor lies past the reachable range, the page holds only the anchor and
                // offers no paging.
                if (newerCount > MaximumOffset)
                {
                    return new ObjectCommentPage([Entry(anchoredRow)], [], null, null);
                }
                // Rounds down to a page boundary; with 57 newer comments the offset becomes 50,
                // and the anchor is the eighth entry on that page.
                offset = newerCount / PageSize * PageSize;
            }
        }
        // TOP fetches everything up to the end of the wanted page, and Skip drops the earlier rows
        // in memory.
        var rows = Rows(project, $"SELECT TOP {offset + PageSize + 1} * FROM [ObjectComments] WHERE " +
            "[ObjectKind]=@kind AND [ObjectID]=@object AND " + VisibleInThread + Order,
            ("@kind", target.Kind), ("@object", target.Id)).Skip(offset).Select(Entry).ToArray();
        var events = Activity(project, user, target, resolved, activityOffset);
        // A next offset is offered only when the extra row exists and the next page still fits the
        // cap; at offset 10000 the next offset would be 10025, so it is null.
        return new ObjectCommentPage(rows.Take(PageSize).ToArray(), events.Take(PageSize).ToArray(),
            rows.Length > PageSize && offset + PageSize <= MaximumOffset ? offset + PageSize : null,
            events.Length > PageSize && activityOffset + PageSize <= MaximumOffset ? activityOffset + PageSize : null);
    }

    /// <summary>
    /// Inserts an active comment.
    /// </summary>
    public static ObjectCommentAddResult Add(Project project, User user, ObjectCommentTarget target, Guid id, string markdown, Guid? parentId)
    {
        // Also rejects a reply whose parent id equals the comment's own id.
        if (id == Guid.Empty || markdown == null || markdown.Length > MaximumMarkdownLength ||
            string.IsNullOrWhiteSpace(markdown) || markdown.Contains('\0') || parentId == id)
        {
            throw new ArgumentException("Invalid comment.");
        }
        markdown = markdown.Trim();
        // The hash of the trimmed text, together with author and parent, lets a repeated request
        // with the same id be recognized.
        var requestHash = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(markdown)));
        // Access is checked before the schema test and transaction, and checked again inside the
        // transaction.
        RefreshAccess(project);
        DemandWriteAccess(project, user, target);
        if (!HasCommentTable(project))
        {
            throw new ProjectSchemaUpgradeRequiredException();
        }
        using var transaction = new ReleaseReviewTransaction(project);
        RefreshAccess(project);
        DemandWriteAccess(project, user, target);
        // An existing id on this target is treated as a retry: it returns the stored entry with
        // false when author, parent and hash match, and throws otherwise.
        var existing = Find(project, target, id);
        if (existing != null)
        {
            var existingEntry = Entry(existing);
            if (Convert.ToInt32(existing["AuthorID"]) != user.ID || existingEntry.ParentId != parentId ||
                !string.Equals((string)existing["RequestHash"], requestHash, StringComparison.Ordinal))
            {
                throw new InvalidOperationException("Comment operation no longer matches its original request.");
            }
            return new ObjectCommentAddResult(existingEntry, false, null);
        }
        int? replyTargetAuthorId = null;
        if (parentId != null)
        {
            // The parent must exist on the same target and still be Visible, so withdrawn or
            // deleted comments cannot receive replies.
            var parent = Find(project, target, parentId.Value);
            if (parent == null || Convert.ToInt32(parent["State"]) != Visible)
            {
                throw new ArgumentException("The reply target is unavailable.");
            }
            replyTargetAuthorId = Convert.ToInt32(parent["AuthorID"]);
        }
        // Ids are unique across all targets, so an id already used elsewhere is a conflict even
        // though Find missed it.
        if (transaction.Value("SELECT [ID] FROM [ObjectComments] WHERE [ID]=@id", ("@id", id.ToString("D"))) is not DBNull and not null)
        {
            throw new InvalidOperationException("Comment operation no longer matches its original request.");
        }
        // The author's current display name is stored with the comment and is not updated later.
        var currentUser = project.UserManager.GetUserByID(user.ID) ?? throw new UnauthorizedAccessException();
        var created = DateTime.UtcNow;
        var authorName = currentUser.NameIntelli;
        // State 0 is Visible, and the creation time is stored as UTC ticks.
        transaction.Execute("INSERT INTO [ObjectComments] ([ID],[ObjectKind],[ObjectID],[AuthorID],[AuthorName],[CreatedTicksUtc],[Markdown],[ParentID],[State],[RequestHash]) " +
            "VALUES (@id,@kind,@object,@author,@name,@ticks,@markdown,@parent,0,@hash)",
            ("@id", id.ToString("D")), ("@kind", target.Kind), ("@object", target.Id), ("@author", user.ID),
            ("@name", authorName),
            ("@ticks", created.Ticks), ("@markdown", markdown), ("@parent", parentId?.ToString("D")), ("@hash", requestHash));
        transaction.Commit();
        // The last argument carries the parent comment's author ID for replies, or null for
        // top-level comments.
        return new ObjectCommentAddResult(new ObjectCommentEntry(id, user.ID, authorName,
            created, markdown, parentId, false, false), true, replyTargetAuthorId);
    }

    /// <summary>
    /// Turns the author's own comment into a withdrawn marker or tombstone.
    /// </summary>
    public static void Remove(Project project, User user, ObjectCommentTarget target, Guid id)
    {
        // Uses the system clock; the internal overload accepts any TimeProvider for the age check.
        Remove(project, user, target, id, TimeProvider.System);
    }

    internal static void Remove(Project project, User user, ObjectCommentTarget target, Guid id, TimeProvider clock)
    {
        RefreshAccess(project);
        DemandWriteAccess(project, user, target);
        if (!HasCommentTable(project))
        {
            throw new ProjectSchemaUpgradeRequiredException();
        }
        using var transaction = new ReleaseReviewTransaction(project);
        RefreshAccess(project);
        DemandWriteAccess(project, user, target);
        // Lookup is scoped to the target, so an id belonging to another target is reported as not
        // found.
        var row = Find(project, target, id) ?? throw new KeyNotFoundException();
        if (Convert.ToInt32(row["AuthorID"]) != user.ID)
        {
            throw new UnauthorizedAccessException();
        }
        // Removing an already withdrawn or deleted comment does nothing.
        if (Convert.ToInt32(row["State"]) != Visible)
        {
            return;
        }
        var created = UtcFromRow(row);
        // Created at 10:00 and removed at 10:14 gives 14 minutes, under the window, so Deleted; at
        // 10:15 the age equals the window and the comment becomes Withdrawn.
        var state = clock.GetUtcNow().UtcDateTime - created < DeleteWindow ? Deleted : Withdrawn;
        transaction.Execute("UPDATE [ObjectComments] SET [Markdown]=NULL,[State]=@state WHERE [ID]=@id",
            ("@state", state), ("@id", id.ToString("D")));
        transaction.Commit();
    }

    private static bool HasCommentTable(Project project) =>
        project.DataQuerier.ContainsTable("[ObjectComments]");

    /// <summary>
    /// Matches id, kind and object together, so a comment from another target is never returned.
    /// </summary>
    private static DataRow? Find(Project project, ObjectCommentTarget target, Guid id)
    {
        return Rows(project, "SELECT * FROM [ObjectComments] WHERE [ObjectKind]=@kind AND [ObjectID]=@object AND [ID]=@id",
            ("@kind", target.Kind), ("@object", target.Id), ("@id", id.ToString("D"))).SingleOrDefault();
    }

    /// <summary>
    /// CreatedTicksUtc holds DateTime ticks, which are rebuilt as a UTC DateTime.
    /// </summary>
    private static DateTime UtcFromRow(DataRow row) => new(Convert.ToInt64(row["CreatedTicksUtc"]), DateTimeKind.Utc);

    /// <summary>
    /// Deleted rows hide author ID (0) and name, text is exposed only for Visible rows, and a null
    /// or unparseable ParentID becomes a null parent.
    /// </summary>
    private static ObjectCommentEntry Entry(DataRow row)
    {
        var state = Convert.ToInt32(row["State"]);
        return new ObjectCommentEntry(Guid.Parse((string)row["ID"]), state == Deleted ? 0 : Convert.ToInt32(row["AuthorID"]),
            state == Deleted ? "" : (string)row["AuthorName"], UtcFromRow(row), state == Visible ? Convert.ToString(row["Markdown"]) : null,
            Guid.TryParse(Convert.ToString(row["ParentID"]), out var parentId) ? parentId : null, state == Withdrawn, state == Deleted);
    }

    /// <summary>
    /// Every value is passed as a database parameter, and a null table result yields no rows.
    /// </summary>
    private static IEnumerable<DataRow> Rows(Project project, string sql, params (string Name, object? Value)[] parameters)
    {
        var db = project.DataQuerier;
        return db.ExecuteTable(sql, db.CreateParameterCollection(parameters.Select(p => db.CreateParameter(p.Name, p.Value)).ToArray()))?.Rows.Cast<DataRow>() ?? [];
    }
}
