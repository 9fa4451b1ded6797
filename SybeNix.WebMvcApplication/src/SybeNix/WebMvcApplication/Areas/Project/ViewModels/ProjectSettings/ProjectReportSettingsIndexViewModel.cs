/*
 * Holds the report settings shown on the project settings page: footer name, company logo data and
 * the manage permission.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectReportSettingsIndexViewModel
{
    public bool CanManageProjectSettings { get; set; }
    public string StandardReportFooterName { get; set; } = string.Empty;
    public string CompanyLogoBase64 { get; set; } = string.Empty;
    public string CompanyLogoDataUrl { get; set; } = string.Empty;
    /// <summary>
    /// Looks only at the Base64 text; a whitespace-only value counts as no logo.
    /// </summary>
    public bool HasCompanyLogo => !string.IsNullOrWhiteSpace(CompanyLogoBase64);
}
