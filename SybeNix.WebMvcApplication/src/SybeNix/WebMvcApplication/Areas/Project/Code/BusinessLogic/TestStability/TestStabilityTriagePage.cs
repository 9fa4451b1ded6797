using SybeNix.RuntimeClientServerShared.QualityReports;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestStability
{
    /// <summary>
    /// Complete Razor-ready model for one stability triage dialog.
    /// </summary>
    /// <param name="Editor">Persisted triage and selectable values.</param>
    /// <param name="Form">Editable form state.</param>
    /// <param name="ErrorKey">Resource key for the most recent validation error.</param>
    public sealed record TestStabilityTriagePage(
        TestStabilityTriageEditor Editor,
        TestStabilityTriageForm Form,
        string ErrorKey = null);
}
