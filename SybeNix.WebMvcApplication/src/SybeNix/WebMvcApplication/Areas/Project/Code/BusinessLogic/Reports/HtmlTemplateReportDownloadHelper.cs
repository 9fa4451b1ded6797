/*
 * Turns rendered report HTML into UTF-8 bytes for a download and builds a matching file name. The
 * name comes from the project name and report title, or else the template file name; characters
 * invalid in file names are then replaced and the length is capped.
 */
using System.IO;
using System.Linq;
using System.Text;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports
{
	/// <summary>
	/// Provides the final human-readable HTML document for immediate downloads.
	/// </summary>
	internal static class HtmlTemplateReportDownloadHelper
	{
		public static byte[] CreateContent(string html)
		{
			return Encoding.UTF8.GetBytes(html);
		}

		public static string CreateFileName(Runtime.Code.BusinessLogic.Projects.Project project, HtmlTemplateReportFile report)
		{
			// Each part is trimmed, and null or blank parts are dropped, so project " Alpha " with
			// title "Q1" gives "Alpha - Q1", and with a null title gives just "Alpha".
			string fileName = string.Join(" - ", new[]
			{
				project.Name,
				report.Title
			}.Select(x => x?.Trim() ?? string.Empty).Where(x => x.Length > 0));

			if (fileName.Length <= 0)
				fileName = Path.GetFileNameWithoutExtension(report.TemplateFileName);

			char[] invalidCharacters = Path.GetInvalidFileNameChars();
			string safeFileName = new string(fileName
					.Select(ch => invalidCharacters.Contains(ch) ? '_' : ch)
					.ToArray()).Trim();

			// Falls back to a fixed name when every source was empty or the replaced name trimmed
			// down to nothing.
			if (safeFileName.Length <= 0) safeFileName = "report";
			// The cut keeps the extension from being lost and trims again so the name does not end
			// in a space; ".html" is appended afterwards.
			if (safeFileName.Length > 160) safeFileName = safeFileName[..160].Trim();

			return $"{safeFileName}.html";
		}
	}
}
