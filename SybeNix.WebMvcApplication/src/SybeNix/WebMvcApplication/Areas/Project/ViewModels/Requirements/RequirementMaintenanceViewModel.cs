/*
 * Describes the maintenance view of one requirement: its current object version, the baseline it
 * is compared with, the field and link changes between the two, and the test cases those changes
 * may affect. HasBaseline, HasChanges and the truncation flags are given as separate values rather
 * than derived from the lists.
 */
using RuntimeWebMain.AI.RequirementMaintenance;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementMaintenanceViewModel
{
    public required int RequirementId { get; init; }

    public required string CurrentObjectVersion { get; init; }

    public bool HasBaseline { get; init; }

    public Guid BaselineId { get; init; }

    public long BaselineRevision { get; init; }

    public DateTime BaselineUtc { get; init; }

    public bool IsBaselineTruncated { get; init; }

    public bool IsCurrentTruncated { get; init; }

    public bool HasChanges { get; init; }

    /// <summary>
    /// All three lists start as empty arrays, so they are null only if an initializer sets them to
    /// null.
    /// </summary>
    public IReadOnlyList<RequirementMaintenanceFieldChange> FieldChanges { get; init; } = Array.Empty<RequirementMaintenanceFieldChange>();

    public IReadOnlyList<RequirementMaintenanceLinkChange> LinkChanges { get; init; } = Array.Empty<RequirementMaintenanceLinkChange>();

    public IReadOnlyList<RequirementMaintenanceCandidateViewModel> Candidates { get; init; } = Array.Empty<RequirementMaintenanceCandidateViewModel>();
}
