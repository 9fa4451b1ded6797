namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestStability;

/// <summary>
/// Rappresenta gli oggetti specifici di BusinessLogic per TestStability.
/// </summary>
public sealed record TestStabilityTriageEditor(
    RuntimeWebMain.QualityReports.TestStabilityQuery Query,
    RuntimeWebMain.QualityReports.TestStabilityFailureGroup Group,
    IReadOnlyList<TestStabilityChoice> Assignees);
