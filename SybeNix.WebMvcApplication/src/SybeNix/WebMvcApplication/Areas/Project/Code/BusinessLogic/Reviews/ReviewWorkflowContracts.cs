/*
 * Immutable records carry the inputs of one review workflow operation on a single object and its
 * outcome: a result pairs a code with the affected objects, and two factory methods build the
 * common success and failure shapes.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews;


/// <summary>
/// ExpectedRevisionFingerprint defaults to null when a caller omits it.
/// </summary>
public sealed record ReviewWorkflowContext(
    ReviewWorkflowOperation Operation,
    int ObjectId,
    string ObjectKind,
    string ObjectTableName,
    string Title,
    string Path,
    string State,
    int EffectiveReviewUserGroupId,
    string EffectiveReviewUserGroupName,
    IReadOnlyList<ReviewWorkflowGroup> ReviewGroups,
    IReadOnlyList<string> AllowedTargetStates,
    int CommentMinCharacters,
    int CommentMaxCharacters,
    string? ExpectedRevisionFingerprint = null);

public sealed record ReviewWorkflowResult(
    ReviewWorkflowCode Code,
    DBObjectBase? Item,
    IReviewable? Reviewable,
    ReviewItem? HistoryItem,
    bool WasChanged)
{
    /// <summary>
    /// The code is always Succeeded, and wasChanged is passed through as given.
    /// </summary>
    public static ReviewWorkflowResult Success(DBObjectBase item, IReviewable reviewable, ReviewItem historyItem, bool wasChanged)
        => new(ReviewWorkflowCode.Succeeded, item, reviewable, historyItem, wasChanged);

    /// <summary>
    /// A failure carries only its code: every object reference is null and WasChanged is false.
    /// </summary>
    public static ReviewWorkflowResult Failure(ReviewWorkflowCode code) => new(code, null, null, null, false);
}
