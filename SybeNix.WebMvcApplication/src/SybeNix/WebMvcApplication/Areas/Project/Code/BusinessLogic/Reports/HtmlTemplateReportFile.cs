using System.IO;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports
{
	/// <summary>
	/// Beschreibt eine HTML-Auswertungsdatei im Template-Ordner.
	/// </summary>
	internal sealed record HtmlTemplateReportFile(string ReportKind, string TemplateFileName, string Title, FileInfo FilePath);
}
