using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker;

/// <summary>
/// Reflects the status after refreshing bug tracker properties for one single
/// bug tracker aware element.
/// </summary>
public class BugTrackerRefreshOneResult
{
    /// <summary>
    /// Gets or sets the number of artifacts which got re-synchronized with the bug tracker.
    /// </summary>
    public int Count { get; set; }

    /// <summary>
    /// Gets or sets the number of artifacts which had their state changed during the synchronization.
    /// </summary>
    public int ChangedCount { get; set; }

    /// <summary>
    /// Gets or sets the number of artifacts which had their state unchanged.
    /// </summary>
    /// <value>The unchanged count.</value>
    public int UnchangedCount { get; set; }

    /// <summary>
    /// Gets or sets the number of artifacts in error state.
    /// </summary>
    /// <value>The error count.</value>
    public int ErrorCount { get; set; }

    /// <summary>
    /// Gets or sets the collection of errors which happened during synchronization (or <c>null</c>).
    /// </summary>
    public List<BugTrackerOneSyncError> Errors { get; set; }
}
