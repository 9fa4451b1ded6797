namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;

/// <summary>
/// Word sources are rendered to PDF; Excel is a separate output kind.
/// </summary>
internal enum MailMergeReportKind
{
	WordToPdf,
	Excel,
	Pdf = WordToPdf,
	// Shown in the browser rather than downloaded.
	Preview = WordToPdf
}
