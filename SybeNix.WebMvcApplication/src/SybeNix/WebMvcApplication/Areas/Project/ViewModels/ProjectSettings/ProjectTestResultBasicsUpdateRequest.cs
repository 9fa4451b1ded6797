/*
 * Carries a partial update of one test result's basic fields, selected by Id. Every field except
 * Id and ClearImage is nullable, so each can be left unset on its own. ClearImage is a separate
 * plain flag beside the optional image data URL.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestResultBasicsUpdateRequest
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public string? ShortName { get; set; }
    public SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.TestResultMode? Mode { get; set; }
    public int? OrderPosition { get; set; }
    public string? ImageDataUrl { get; set; }
    public bool ClearImage { get; set; }
    public string? DescriptionHtml { get; set; }
    public string? TextColor { get; set; }
    public string? ChartColor { get; set; }
    public bool? IsSelectableByEndUser { get; set; }
}
