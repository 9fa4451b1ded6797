/*
 * Immutable record that pairs a CI gate result with its snapshot name and capture time, a linking
 * permission flag, and an optional receipt that defaults to null.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;

public sealed record ReleaseCiStatusViewModel(
    ReleaseCiGateResult Gate,
    string SnapshotName,
    DateTime CapturedUtc,
    bool CanLinkInJira,
    ReleaseReviewJiraLinkReceipt? JiraReceipt = null);
