namespace RuntimeWebMain.AI.ReleaseRisk;

/// <summary>
/// Minimal row shape for the Risk Lens: only the entity, identity and title.
/// </summary>
public sealed record ProjectReleaseRiskObject(
    string Entity,
    long Id,
    string Title);

/// <summary>
/// One requirement-to-test-case pair; several pairs may share either id, giving many-to-many
/// coverage.
/// </summary>
public sealed record ProjectReleaseRiskCoverageLink(
    long RequirementId,
    long TestCaseId);
