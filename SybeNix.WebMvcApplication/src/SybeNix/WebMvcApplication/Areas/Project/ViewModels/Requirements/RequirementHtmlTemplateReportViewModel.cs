/*
 * Two strings per report entry, a template file name and a title, both defaulting to empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementHtmlTemplateReportViewModel
{
    public string TemplateFileName { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
}
