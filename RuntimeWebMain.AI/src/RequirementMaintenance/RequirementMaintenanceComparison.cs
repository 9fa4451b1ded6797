/*
 * Immutable records holding the result of comparing a requirement's baseline and current versions:
 * per-field before/after changes, test-case link changes, and impacted test cases with their
 * reasons, plus a truncation flag for each side.
 */
using System.Collections.Generic;

namespace RuntimeWebMain.AI.RequirementMaintenance;

public sealed record RequirementMaintenanceFieldChange(
    string Key,
    string DisplayName,
    RequirementMaintenanceChangeKind Kind,
    string Before,
    string After
);

public sealed record RequirementMaintenanceLinkChange(
    int TestCaseId,
    string Title,
    RequirementMaintenanceChangeKind Kind
);

public sealed record RequirementMaintenanceImpactCandidate(
    int TestCaseId,
    string Title,
    IReadOnlyList<RequirementMaintenanceImpactReason> Reasons
);

public sealed record RequirementMaintenanceComparison(
    IReadOnlyList<RequirementMaintenanceFieldChange> FieldChanges,
    IReadOnlyList<RequirementMaintenanceLinkChange> LinkChanges,
    IReadOnlyList<RequirementMaintenanceImpactCandidate> Candidates,
    bool IsBaselineTruncated,
    bool IsCurrentTruncated
)
{
    /// <summary>
    /// Only field and link changes count here, so a comparison with impact candidates or truncation
    /// flags but no field or link changes still reports false.
    /// </summary>
    public bool HasChanges => FieldChanges.Count > 0 || LinkChanges.Count > 0;
}
