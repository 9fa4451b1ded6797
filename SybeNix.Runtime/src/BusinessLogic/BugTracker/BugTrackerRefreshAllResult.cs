namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker;

/// <summary>
/// Reflects the status after refreshing bug tracker properties for a whole bunch/batch
/// of bug tracker aware elements.
/// </summary>
public sealed class BugTrackerRefreshAllResult : BugTrackerRefreshOneResult
{
}
