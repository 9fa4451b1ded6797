using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;

/// <summary>View state for ranked release review and current-state comparison.</summary>
public sealed class ReleaseReviewViewModel
{
  /// <summary>A fresh identity generated for each view model instance.</summary>
  public System.Guid RequestId { get; } = System.Guid.NewGuid();

  /// <summary>The query state displayed by this result.</summary>
  public ReleaseReviewQuery Query { get; set; } = new();

  /// <summary>Eligible release contexts.</summary>
  public IReadOnlyList<ProjectReleaseContext> Contexts { get; set; } = System.Array.Empty<ProjectReleaseContext>();

  /// <summary>Runs available for the selected release.</summary>
  public IReadOnlyList<ReleaseReviewRunOption> Runs { get; set; } = System.Array.Empty<ReleaseReviewRunOption>();

  /// <summary>First page of snapshot headers.</summary>
  public IReadOnlyList<ReleaseReviewSnapshotHeader> Snapshots { get; set; } = System.Array.Empty<ReleaseReviewSnapshotHeader>();

  /// <summary>First page of eligible custom-comparison baselines.</summary>
  public IReadOnlyList<ReleaseReviewSnapshotHeader> BaseSnapshotOptions { get; set; } = System.Array.Empty<ReleaseReviewSnapshotHeader>();

  /// <summary>First page of eligible custom-comparison targets.</summary>
  public IReadOnlyList<ReleaseReviewSnapshotHeader> TargetSnapshotOptions { get; set; } = System.Array.Empty<ReleaseReviewSnapshotHeader>();

  /// <summary>The selected snapshot.</summary>
  public ReleaseReviewSnapshot? ViewedSnapshot { get; set; }

  /// <summary>The selected comparison, if any.</summary>
  public ProjectReleaseComparisonResult? Result { get; set; }

  /// <summary>Retained acceptance decisions for selected snapshots or comparison pairs.</summary>
  public IReadOnlyList<ReleaseAcceptanceDecision> History { get; set; } = System.Array.Empty<ReleaseAcceptanceDecision>();

  /// <summary>Responsible users keyed by user ID.</summary>
  public IReadOnlyList<KeyValuePair<int, string>> Users { get; set; } = System.Array.Empty<KeyValuePair<int, string>>();

  /// <summary>Whether the current user may create, save, and accept reviews.</summary>
  public bool CanManage { get; set; }

  /// <summary>An error the view must render.</summary>
  public string? Error { get; set; }

  /// <summary>Whether selected snapshot provenance differs from the current selected entities; <see langword="null"/> when unknown.</summary>
  public bool? HasDrift { get; set; }

  /// <summary>Whether the selected snapshot is a historical copy.</summary>
  public bool IsHistoricalCopy { get; set; }

  /// <summary>The optimistic decision revision.</summary>
  public long DecisionRevision { get; set; }

  /// <summary>Step changes visible on the current page.</summary>
  public IReadOnlyList<ProjectReleaseComparisonRow> VisibleRows => FilteredRows.Skip((Page - 1) * 50).Take(50).ToArray();

  /// <summary>All rows matching the outcome filter before pagination.</summary>
  public IEnumerable<ProjectReleaseComparisonRow> FilteredRows =>
    (Result?.Rows ?? System.Array.Empty<ProjectReleaseComparisonRow>())
      .Where(row => string.IsNullOrEmpty(Query.Filter) || row.OutcomeChange.ToString() == Query.Filter);

  /// <summary>The number of filtered row pages, 50 rows per page; at least one.</summary>
  public int PageCount => System.Math.Max(1, (System.Linq.Enumerable.Count(FilteredRows) + 49) / 50);

  /// <summary>The clamped one-based row page.</summary>
  public int Page => System.Math.Clamp(Query.Page, 1, PageCount);

  /// <summary>Current snapshot cursor; <see langword="null"/> means no snapshot page follows.</summary>
  public System.Guid? NextSnapshotCursor { get; set; }

  /// <summary>Current baseline selector cursor; <see langword="null"/> means no more baselines.</summary>
  public System.Guid? NextBaseSnapshotCursor { get; set; }

  /// <summary>Current target selector cursor; <see langword="null"/> means no more targets.</summary>
  public System.Guid? NextTargetSnapshotCursor { get; set; }

  /// <summary>The exclusive predecessor of the displayed decision history page.</summary>
  public long? NextHistoryBeforeRevision { get; set; }
}

/// <summary>A query together with its comparison result.</summary>
/// <param name="Query">The query associated with <paramref name="Result"/>.</param>
/// <param name="Result">The comparison result.</param>
public sealed record ReleaseReviewPayload(ReleaseReviewQuery Query, ProjectReleaseComparisonResult Result);

/// <summary>Request to save the displayed comparison under a name.</summary>
public sealed class ReleaseReviewSaveRequest
{
  /// <summary>Complete displayed query.</summary>
  public ReleaseReviewQuery Query { get; set; } = new();

  /// <summary>Required short name.</summary>
  public string Name { get; set; } = string.Empty;

  /// <summary>Comparison fingerprint rendered with the view.</summary>
  public string Fingerprint { get; set; } = string.Empty;
}

/// <summary>Request to record an acceptance decision.</summary>
public sealed class ReleaseReviewDecisionRequest
{
  /// <summary>The reviewed header ID, or <see cref="System.Guid.Empty"/> for an unpersisted comparison.</summary>
  public System.Guid SnapshotId { get; set; }

  /// <summary>Target identifying the authority when it has no snapshot.</summary>
  public System.Guid TargetId { get; set; }

  /// <summary>Optimistic decision revision rendered with the form.</summary>
  public long Revision { get; set; }

  /// <summary>The request identity rendered with the form.</summary>
  public System.Guid RequestId { get; set; }

  /// <summary>The decision choice.</summary>
  public ReleaseAcceptanceOutcome Outcome { get; set; }

  /// <summary>On-behalf user, or zero to record the current user.</summary>
  public int ResponsibleUserId { get; set; }

  /// <summary>Optional comment.</summary>
  public string? Comment { get; set; }

  /// <summary>Optional open-point text for acceptance with open points.</summary>
  public string? OpenPoints { get; set; }
}
