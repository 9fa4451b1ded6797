namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestStability;

/// <summary>
/// Rappresenta gli oggetti specifici di ViewModels per TestStability.
/// </summary>
public sealed record TestStabilityViewModel(
    RuntimeWebMain.QualityReports.TestStabilityReport Report,
    IReadOnlyList<TestStabilityChoice> Plans,
    IReadOnlyList<TestStabilityChoice> Environments)
{
    /// <summary>
    /// Conteggio del tipo TestStabilityViewModel.
    /// </summary>
    public int ExcludedUndatedRuns { get; init; }

    /// <summary>
    /// Stato CanManageTriage associato a TestStabilityViewModel.
    /// </summary>
    public bool CanManageTriage { get; init; }
}
