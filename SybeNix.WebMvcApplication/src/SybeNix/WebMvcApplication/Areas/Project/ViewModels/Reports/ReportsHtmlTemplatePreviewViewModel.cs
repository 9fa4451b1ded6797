/*
 * Carries what the preview page for one HTML template report needs: the project and template
 * names, a back link with its text, and separate URLs for the content, download, PDF and email
 * actions.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;

public sealed class ReportsHtmlTemplatePreviewViewModel
{
    public string ProjectName { get; set; } = string.Empty;

    public string TemplateTitle { get; set; } = string.Empty;

    public string TemplateFileName { get; set; } = string.Empty;

    public string BackText { get; set; } = string.Empty;

    public string BackUrl { get; set; } = string.Empty;

    public string ContentUrl { get; set; } = string.Empty;

    public string DownloadUrl { get; set; } = string.Empty;

    public string PdfUrl { get; set; } = string.Empty;

    public string EmailUrl { get; set; } = string.Empty;
}
