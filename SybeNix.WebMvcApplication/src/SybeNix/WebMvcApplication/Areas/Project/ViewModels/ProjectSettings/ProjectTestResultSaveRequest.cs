/*
 * Carries the fields for creating or saving one test result. Apart from Id and ClearImage, each
 * member is nullable and may be left unset independently. Mode uses the runtime TestResultMode
 * enum.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestResultSaveRequest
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
