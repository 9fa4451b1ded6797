/*
 * Describes one mail-merge report entry by template file name and display title, and says whether
 * its output is PDF.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;

public sealed class MailMergeReportViewModel
{
    public string TemplateFileName { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;

    public bool IsPdf { get; set; }
}
