/*
 * Carries the submitted report footer name and company logo, both optional.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectReportSettingsSaveRequest
{
    public string? StandardReportFooterName { get; set; }
    public string? CompanyLogoBase64 { get; set; }
}
