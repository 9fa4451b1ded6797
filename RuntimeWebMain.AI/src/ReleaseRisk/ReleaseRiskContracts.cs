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
    long TestCaseId)
{
    /// <summary>
    /// A link of the requirement-to-test-case relation from its string ids, which must be plain
    /// integers in invariant format, with the relation's type; every relation type counts as coverage.
    /// </summary>
    public ProjectReleaseRiskCoverageLink(string requirementId, string testCaseId, string? relationType)
        : this(
            long.Parse(requirementId, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture),
            long.Parse(testCaseId, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture))
    {
        RelationType = relationType;
    }

    /// <summary>The type of the relation the link comes from; null where the source names none.</summary>
    public string? RelationType { get; init; }
}
