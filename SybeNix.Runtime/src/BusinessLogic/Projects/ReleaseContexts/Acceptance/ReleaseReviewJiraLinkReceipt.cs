/*
 * Immutable record of a project's link to an issue key, with its status and UTC link time.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

public sealed record ReleaseReviewJiraLinkReceipt(
    Guid ProjectId,
    string IssueKey,
    string Status,
    DateTime LinkedUtc);
