using System.IO;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports
{
	/// <summary>
	/// Beschreibt eine Project-Report-Datei.
	/// </summary>
	internal sealed record MailMergeReportFile(string TemplateFileName, string Title, MailMergeReportKind Kind, FileInfo FilePath);
}
