namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

public sealed record ReleaseReviewJiraLinkResult(Guid SnapshotId, string Status);

/// <summary>
/// Thrown when the Jira project connection or the trusted GARRAVIO address cannot be used; the message
/// is fixed.
/// </summary>
public sealed class ReleaseReviewJiraUnavailableException()
    : InvalidOperationException("The Jira project connection or trusted GARRAVIO address is unavailable.");
