using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;

/// <summary>The per-row response shape shared by Preview and Confirm: every row echoes its <see cref="Code"/> and
/// <see cref="ExternalCaseId"/>. <see cref="Name"/> is the preview-resolved case name.
/// Confirm fills <see cref="Attempts"/> and per-row <see cref="ResultItemId"/>.</summary>
/// <param name="Code">The verbatim request code (echoed).</param>
/// <param name="ExternalCaseId">The scheme-formatted composite identity this row carries.</param>
/// <param name="PlannedVariantId">The matched planned variant's id (null when unmatched).</param>
/// <param name="ResultItemId">The one result row created for this row (Confirm only; null on preview).</param>
/// <param name="Name">The preview-resolved case name (null when unresolved).</param>
public sealed record AutomationImportRowOutcome(
    string Code,
    string ExternalCaseId,
    int? PlannedVariantId,
    int? ResultItemId,
    string? Name = null)
{
    /// <summary>Gets attempts.</summary>
    public IReadOnlyList<AutomationAttempt>? Attempts { get; init; }
}
