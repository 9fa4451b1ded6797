/*
 * Mutable request model for a release review, holding optional snapshot ids and paging cursors,
 * base and target ids with run ids and per-scope run mappings, a filter, a page and a history
 * revision bound. An immutable record describes one selectable run.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;

public sealed class ReleaseReviewQuery
{
    public Guid? BaseSnapshotId { get; set; }
    public Guid? TargetSnapshotId { get; set; }
    public bool Compare { get; set; }
    public Guid BaseId { get; set; }
    public Guid TargetId { get; set; }
    /// <summary>
    /// The run arrays and scope dictionaries start empty, so input that leaves them unset yields
    /// empty collections rather than null.
    /// </summary>
    public int[] BaseRunIds { get; set; } = [];
    public int[] TargetRunIds { get; set; } = [];
    public Dictionary<int, int> BaseScopeRunIds { get; set; } = [];
    public Dictionary<int, int> TargetScopeRunIds { get; set; } = [];
    public string? Filter { get; set; }
    /// <summary>
    /// Page defaults to 1 when none is supplied.
    /// </summary>
    public int Page { get; set; } = 1;
    public Guid? SnapshotCursor { get; set; }
    public Guid? BaseSnapshotCursor { get; set; }
    public Guid? TargetSnapshotCursor { get; set; }
    public long? HistoryBeforeRevision { get; set; }
}

public sealed record ReleaseReviewRunOption(int Id, int PlanId, int EnvironmentId, string Title, string PlanTitle, string EnvironmentTitle, bool Finished);
