namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker;

/// <summary>
/// Reflects one error happened during a bug tracker refresh.
/// </summary>
public sealed class BugTrackerOneSyncError
{
    /// <summary>
    /// Gets or sets information describing the artifact for which the error occurred.
    /// </summary>
    /// <value>Description containing type, title, GUID etc.</value>
    public string ElementInfo { get; set; }

    /// <summary>
    /// Gets or sets the error message (summary like exception type + message).
    /// </summary>
    /// <value>The error summary.</value>
    public string ErrorSummary { get; set; }
}
