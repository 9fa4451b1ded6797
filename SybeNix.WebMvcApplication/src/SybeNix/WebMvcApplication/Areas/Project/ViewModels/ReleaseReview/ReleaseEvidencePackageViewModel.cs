namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;

// ViewModel: selectable persisted HTML attachments for the selected Review snapshot.
public sealed record ReleaseEvidencePackageViewModel(
    Guid SnapshotId,
    string? SnapshotName,
    DateTime CapturedUtc,
    IReadOnlyList<ReleaseEvidencePackageAttachmentOption> Attachments,
    IReadOnlyList<int> Selected,
    string? Error);

/// <summary>
/// ResultItemId ties each attachment to the result item it was persisted on.
/// </summary>
public sealed record ReleaseEvidencePackageAttachmentOption(int Id, string Name, int ResultItemId);
