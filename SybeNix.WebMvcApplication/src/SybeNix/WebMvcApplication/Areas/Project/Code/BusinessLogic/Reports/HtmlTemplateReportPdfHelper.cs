using System;
using System.IO;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.RuntimeBase.Code.HtmlToPdf;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports
{
	/// <summary>
	/// Erstellt PDF-Downloads aus HTML-Auswertungsvorlagen.
	/// </summary>
	internal static class HtmlTemplateReportPdfHelper
	{
		public const string ContentType = "application/pdf";

		/// <summary>
		/// Erstellt die PDF-Datei für ein fertig geladenes HTML-Dokument.
		/// </summary>
		/// <param name="project">Aktives Projekt.</param>
		/// <param name="report">Auswertungsvorlage.</param>
		/// <param name="html">Geladenes HTML-Dokument.</param>
		/// <param name="baseUrl">Basis-URL für nachgeladene relative Assets.</param>
		/// <returns>PDF-Bytes.</returns>
		public static byte[] CreateContent(Runtime.Code.BusinessLogic.Projects.Project project, HtmlTemplateReportFile report, string html, string baseUrl)
		{
			// A fresh GUID folder per call keeps concurrent conversions from writing to the same
			// output path.
			string temporaryFolderPath = Path.Combine(Path.GetTempPath(), $"garravio-report-pdf-{Guid.NewGuid():N}");
			Directory.CreateDirectory(temporaryFolderPath);
			string outputFilePath = Path.Combine(temporaryFolderPath, CreateFileName(project, report));

			try
			{
				HtmlToPdfGenerator generator = new HtmlToPdfGenerator();
				HtmlToPdfGeneratorInformation info = new HtmlToPdfGeneratorInformation()
				{
					DestinationPdfFilePath = outputFilePath,
					Html = html,
					Url = baseUrl,
					HeaderTitle = report.Title
				};
				// The generator writes to DestinationPdfFilePath; the bytes are read back before
				// the finally block deletes the file.
				generator.GeneratePdf(info);
				return File.ReadAllBytes(outputFilePath);
			}
			finally
			{
				// The file is deleted first because Directory.Delete without recursion only
				// removes an empty folder.
				TryDeleteFile(outputFilePath);
				// Cleanup failures are swallowed so they never replace the PDF result or the
				// original exception.
				TryDeleteFolder(temporaryFolderPath);
			}
		}

		/// <summary>
		/// Erstellt den Downloadnamen für die PDF-Fassung.
		/// </summary>
		/// <param name="project">Aktives Projekt.</param>
		/// <param name="report">Auswertungsvorlage.</param>
		/// <returns>Dateiname.</returns>
		public static string CreateFileName(Runtime.Code.BusinessLogic.Projects.Project project, HtmlTemplateReportFile report)
		{
			// Reuses the download name and only swaps the extension, for example "Status.html" to
			// "Status.pdf".
			return Path.ChangeExtension(HtmlTemplateReportDownloadHelper.CreateFileName(project, report), @".pdf");
		}

		/// <summary>
		/// Löscht eine temporäre Datei ohne Fehlerabbruch.
		/// </summary>
		/// <param name="filePath">Zu löschende Datei.</param>
		private static void TryDeleteFile(string filePath)
		{
			try
			{
				if (!String.IsNullOrWhiteSpace(filePath) && File.Exists(filePath))
					File.Delete(filePath);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Löscht einen temporären Ordner, wenn dieser leer ist.
		/// </summary>
		/// <param name="folderPath">Zu löschender Ordner.</param>
		private static void TryDeleteFolder(string folderPath)
		{
			try
			{
				if (!String.IsNullOrWhiteSpace(folderPath) && Directory.Exists(folderPath))
					Directory.Delete(folderPath);
			}
			catch
			{
			}
		}
	}
}
