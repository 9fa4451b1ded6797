using System;
using System.Collections.Generic;
using RuntimeWebMain.AI.ReleaseRisk;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;

/// <summary>The single release-workspace page state returned by the workspace and review endpoints.</summary>
public sealed class ReleaseWorkspaceViewModel
{
  /// <summary>The nested result table state.</summary>
  public required ReleaseReviewViewModel Review { get; init; }

  /// <summary>The resolved context, if any.</summary>
  public ProjectReleaseContext? Context { get; init; }

  /// <summary>The overview for the selected context.</summary>
  public ReleaseOverviewViewModel? Overview { get; init; }

  /// <summary>All visible release contexts.</summary>
  public IReadOnlyList<ReleaseWorkspaceRow> Rows { get; init; } = System.Array.Empty<ReleaseWorkspaceRow>();

  /// <summary>Whether Compare is the active tab.</summary>
  public bool CompareTab { get; init; }

  /// <summary>The current user's ID.</summary>
  public int CurrentUserId { get; init; }
}

/// <summary>A release-list row joined with current summary risk and latest target decision.</summary>
public sealed record ReleaseWorkspaceRow(
  ProjectReleaseContext Context,
  ReleaseReviewSnapshotHeader? Snapshot,
  ProjectReleaseRiskLevel? Level,
  ReleaseAcceptanceDecision? Decision);

/// <summary>Distinguishing material for one catalogue baseline.</summary>
public sealed record ReleaseWorkspaceBaseline(System.Guid ContextId, string ContextTitle, int RunId, string RunTitle)
{
  /// <summary>Key that makes same-display rows distinguishable.</summary>
  public string Key => $"{ContextId:D}:{RunId}";
}

/// <summary>The state needed to present a creation choice.</summary>
public sealed class ReleaseWorkspaceCreateModel
{
  /// <summary>Target run options for the new context.</summary>
  public required IReadOnlyList<ReleaseReviewRunOption> Runs { get; init; }

  /// <summary>Release-baseline options.</summary>
  public required IReadOnlyList<ReleaseWorkspaceBaseline> Baselines { get; init; }

  /// <summary>Release revision used by the dialog's optimistic mutation.</summary>
  public long Revision { get; init; }

  /// <summary>Submitted or default title, preserved on validation errors.</summary>
  public string? Title { get; set; }

  /// <summary>Submitted or default target, preserved on validation errors.</summary>
  public int? RunId { get; set; }

  /// <summary>Submitted <see cref="ReleaseWorkspaceBaseline.Key"/>, preserved on validation errors.</summary>
  public string? Baseline { get; set; }

  /// <summary>A recoverable validation or service-outcome message to render in the modal.</summary>
  public string? Error { get; set; }
}
