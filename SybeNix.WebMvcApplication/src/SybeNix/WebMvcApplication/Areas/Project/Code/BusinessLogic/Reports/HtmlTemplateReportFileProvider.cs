using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports
{
	/// <summary>
	/// Sucht und validiert mitgelieferte HTML-Auswertungsdateien.
	/// </summary>
	internal static class HtmlTemplateReportFileProvider
	{
		internal const string ReportTemplatePrefix = "report-";
		internal const string WebReportTemplatePrefix = "report-web-";
		private const string AllTestCasesFileName = "report-Alle Testf\u00e4lle.html";
		/// <summary>
		/// Filename of the built-in report as stored in older template folders; it is mapped to
		/// AllTestCasesFileName wherever names are compared or titles derived.
		/// </summary>
		private const string LegacyAllTestCasesFileName = "report-Alle Testf„lle.html";

		/// <summary>
		/// Liefert alle gültigen HTML-Auswertungsdateien eines Kontextes.
		/// </summary>
		/// <param name="project">Aktives Projekt.</param>
		/// <param name="reportKind">Template-Kontext.</param>
		/// <param name="reportFolder">Auswertungsordner relativ zum Template-Ordner.</param>
		/// <returns>Gefundene HTML-Dateien.</returns>
		public static IReadOnlyList<HtmlTemplateReportFile> GetFiles(Runtime.Code.BusinessLogic.Projects.Project project, string reportKind, string reportFolder)
		{
			List<HtmlTemplateReportFile> result = new List<HtmlTemplateReportFile>();
			// Shared across both folders so a file name seen in the project folder hides the same
			// name in the global folder; the comparison ignores case.
			HashSet<string> knownFileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			// The project folder is scanned first, so its files win over global files with the
			// same name.
			AddFiles(reportKind, project.MakeTemplateFolderPath(reportFolder), result, knownFileNames);

			DirectoryInfo globalTemplateFolderPath = TryMakeGlobalFolderPath(project, reportFolder);
			AddFiles(reportKind, globalTemplateFolderPath, result, knownFileNames);

			// When the canonical "all test cases" file exists, the legacy-named copy is dropped so
			// the report is not listed twice under the same title.
			return result
				.Where(report => !knownFileNames.Contains(AllTestCasesFileName) || !IsLegacyAllTestCasesFileName(report.TemplateFileName))
				.OrderBy(report => report.Title, StringComparer.CurrentCultureIgnoreCase)
				.ThenBy(report => report.TemplateFileName, StringComparer.OrdinalIgnoreCase)
				.ToArray();
		}

		/// <summary>
		/// Liefert die geforderte Datei, falls sie im erlaubten Ordner liegt.
		/// </summary>
		/// <param name="project">Aktives Projekt.</param>
		/// <param name="reportKind">Template-Kontext.</param>
		/// <param name="reportFolder">Auswertungsordner relativ zum Template-Ordner.</param>
		/// <param name="templateFileName">Gesuchter Dateiname.</param>
		/// <returns>Gültige Datei oder <c>null</c>.</returns>
		public static HtmlTemplateReportFile Resolve(Runtime.Code.BusinessLogic.Projects.Project project, string reportKind, string reportFolder, string templateFileName)
		{
			// Rejects any name carrying a directory part: Path.GetFileName strips it, so
			// "../x.html" becomes "x.html", differs from the input and yields null. Null input
			// becomes empty and also yields null.
			string safeName = Path.GetFileName(templateFileName ?? String.Empty);
			if (String.IsNullOrWhiteSpace(safeName) || !String.Equals(templateFileName, safeName, StringComparison.Ordinal))
				return null;

			// Normalizing both sides lets a link using either the legacy or the canonical name
			// find the same file.
			string normalizedFileName = NormalizeFileName(safeName);
			// SingleOrDefault throws if two listed files normalize to the same name; GetFiles
			// removes the legacy copy when the canonical one exists.
			return GetFiles(project, reportKind, reportFolder)
				.SingleOrDefault(report => String.Equals(NormalizeFileName(report.TemplateFileName), normalizedFileName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Liefert den lokalen Vorlagenordner ohne mitgelieferte Projektvorlagen als Fallback.
		/// </summary>
		/// <param name="project">Aktives Projekt.</param>
		/// <param name="reportFolder">Auswertungsordner.</param>
		/// <returns>Globaler Datei-Ordner oder <c>null</c>.</returns>
		private static DirectoryInfo TryMakeGlobalFolderPath(Runtime.Code.BusinessLogic.Projects.Project project, string reportFolder)
		{
			// Any failure to build the global path is treated as "no global folder", and AddFiles
			// skips null.
			try
			{
				return project.Context.Host.MakeTemplateFolderPath(reportFolder);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Fügt vorhandene HTML-Berichtsdateien hinzu.
		/// </summary>
		/// <param name="reportKind">Template-Kontext.</param>
		/// <param name="templateFolderPath">Template-Ordner.</param>
		/// <param name="reports">Ergebnisliste.</param>
		/// <param name="knownFileNames">Bereits bekannte Dateinamen zur Vermeidung doppelter mitgelieferter Testfälle.</param>
		private static void AddFiles(string reportKind, DirectoryInfo templateFolderPath, ICollection<HtmlTemplateReportFile> reports, ISet<string> knownFileNames)
		{
			if (templateFolderPath == null || !templateFolderPath.Exists)
				return;

			// Empty files and "report-web-" files are excluded; sorting by full path keeps the
			// first winner of a duplicate name stable.
			foreach (FileInfo file in templateFolderPath
				.GetFiles(ReportTemplatePrefix + "*.html")
				.Where(file => file.Length > 0 && !file.Name.StartsWith(WebReportTemplatePrefix, StringComparison.OrdinalIgnoreCase))
				.OrderBy(file => file.FullName, StringComparer.OrdinalIgnoreCase))
			{
				// HashSet.Add returns false for a name already taken by an earlier folder, so that
				// file is skipped.
				if (!knownFileNames.Add(file.Name))
					continue;

				reports.Add(new HtmlTemplateReportFile(reportKind, file.Name, CreateTitle(file), file));
			}
		}

		/// <summary>
		/// Erstellt einen Anzeigetitel aus dem Dateinamen.
		/// </summary>
		/// <param name="templateFilePath">HTML-Datei.</param>
		/// <returns>Anzeigename.</returns>
		private static string CreateTitle(FileInfo templateFilePath)
		{
			// Example: "report-win-Status.html" gives the title "Status". Replace removes every
			// occurrence, not only a leading one.
			return Path.GetFileNameWithoutExtension(NormalizeFileName(templateFilePath.Name))
				.Replace(ReportTemplatePrefix, String.Empty, StringComparison.OrdinalIgnoreCase)
				.Replace(@"win-", String.Empty, StringComparison.OrdinalIgnoreCase);
		}

        /// <summary>
        /// Normalisiert die historische ANSI-Kodierung des eingebauten Berichts.
        /// </summary>
        /// <param name="fileName">Dateiname aus Listen, Downloadlinks oder Formularen.</param>
        /// <returns>Kanonischer Dateiname.</returns>
        private static string NormalizeFileName(string fileName)
        {
	        return IsLegacyAllTestCasesFileName(fileName)
		        ? AllTestCasesFileName
		        : fileName;
        }

        /// <summary>
        /// Prueft den Dateinamen des frueher nicht UTF-8-gespeicherten eingebauten Berichts.
        /// </summary>
        /// <param name="fileName">Zu pruefender Dateiname.</param>
        /// <returns><c>true</c>, wenn der alte Dateiname verwendet wird.</returns>
        private static bool IsLegacyAllTestCasesFileName(string fileName)
        {
	        return String.Equals(fileName, LegacyAllTestCasesFileName, StringComparison.OrdinalIgnoreCase);
        }
	}
}
