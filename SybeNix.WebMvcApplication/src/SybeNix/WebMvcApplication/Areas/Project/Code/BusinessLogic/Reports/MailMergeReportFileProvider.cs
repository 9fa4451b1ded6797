using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports
{
	/// <summary>
	/// Sucht Word- und Excel-Vorlagen im projektspezifischen Report-Ordner.
	/// </summary>
	internal static class MailMergeReportFileProvider
	{
		private const string ReportTemplatePrefix = "report-";
		private const string WebReportTemplatePrefix = "report-web-";

		/// <summary>
		/// Liefert alle gültigen Project-Report-Dateien.
		/// </summary>
		/// <param name="project">Aktives Projekt.</param>
		/// <param name="reportFolder">Auswertungsordner relativ zum Template-Ordner.</param>
		/// <returns>Ausgabedateien mit Anzeigennamen und Dateityp.</returns>
		public static IReadOnlyList<MailMergeReportFile> GetFiles(Runtime.Code.BusinessLogic.Projects.Project project, string reportFolder)
		{
			List<MailMergeReportFile> result = new List<MailMergeReportFile>();
			HashSet<string> knownFileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			// Project folder first, so its templates win over global templates with the same file
			// name.
			AddFiles(project.MakeTemplateFolderPath(reportFolder), result, knownFileNames);

			DirectoryInfo globalTemplateFolderPath = TryMakeGlobalFolderPath(project, reportFolder);
			AddFiles(globalTemplateFolderPath, result, knownFileNames);

			return result
				.OrderBy(x => x.Title, StringComparer.CurrentCultureIgnoreCase)
				.ThenBy(x => x.TemplateFileName, StringComparer.OrdinalIgnoreCase)
				.ToArray();
		}

		/// <summary>
		/// Liefert die Project-Report-Datei, wenn der übergebene Name exakt im erlaubten Ordner liegt.
		/// </summary>
		/// <param name="project">Aktives Projekt.</param>
		/// <param name="reportFolder">Auswertungsordner relativ zum Template-Ordner.</param>
		/// <param name="templateFileName">Gesuchter Dateiname.</param>
		/// <returns>Gültige Ausgabedatei oder <c>null</c>.</returns>
		public static MailMergeReportFile Resolve(Runtime.Code.BusinessLogic.Projects.Project project, string reportFolder, string templateFileName)
		{
			// A name with any directory part, or null, empty or whitespace input, is rejected
			// before lookup.
			string safeName = Path.GetFileName(templateFileName ?? String.Empty);
			if (String.IsNullOrWhiteSpace(safeName) || !String.Equals(safeName, templateFileName, StringComparison.Ordinal))
				return null;

			// Comparison ignores case, matching the case-insensitive duplicate set, so at most one
			// entry matches.
			return GetFiles(project, reportFolder)
				.SingleOrDefault(x => String.Equals(x.TemplateFileName, safeName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Ergänzt alle Word-/Excel-Dateien eines Report-Ordners.
		/// </summary>
		/// <param name="folder">Durchsuchter Ordner.</param>
		/// <param name="reports">Sammlung.</param>
		/// <param name="knownFileNames">Bereits bekannte Dateinamen; projektspezifische Dateien gewinnen.</param>
		private static void AddFiles(DirectoryInfo folder, ICollection<MailMergeReportFile> reports, ISet<string> knownFileNames)
		{
			if (folder == null || !folder.Exists)
				return;

			// The "*.*" pattern lists every extension; TryGetKind then keeps only supported types
			// and the same check supplies Kind, so Value below cannot be null.
			foreach (FileInfo file in folder.GetFiles(ReportTemplatePrefix + "*.*")
				.Where(x => x.Length > 0 && !x.Name.StartsWith(WebReportTemplatePrefix, StringComparison.OrdinalIgnoreCase) && TryGetKind(x.Extension).HasValue)
				.OrderBy(x => x.FullName, StringComparer.OrdinalIgnoreCase))
			{
				// A name already added from the project folder causes the global copy to be
				// skipped.
				if (!knownFileNames.Add(file.Name))
					continue;

				reports.Add(new MailMergeReportFile(file.Name, CreateTitle(file), TryGetKind(file.Extension).Value, file));
			}
		}

		/// <summary>
		/// Ermittelt den Ausgabetyp anhand der Erweiterung.
		/// </summary>
		/// <param name="extension">Dateierweiterung.</param>
		/// <returns>Ausgabetyp oder <c>null</c>.</returns>
		private static MailMergeReportKind? TryGetKind(string extension)
		{
			// Only exact ".doc" and ".xls" are accepted; the extension must match one of them,
			// case ignored.
			if (String.Equals(extension, @".doc", StringComparison.OrdinalIgnoreCase))
				return MailMergeReportKind.WordToPdf;
			if (String.Equals(extension, @".xls", StringComparison.OrdinalIgnoreCase))
				return MailMergeReportKind.Excel;
			return null;
		}

		/// <summary>
		/// Liefert den globalen Template-Ordner ohne mitgelieferte Projektdateien als Fallback.
		/// </summary>
		/// <param name="project">Aktives Projekt.</param>
		/// <param name="reportFolder">Auswertungsordner.</param>
		/// <returns>Ordner oder <c>null</c>.</returns>
		private static DirectoryInfo TryMakeGlobalFolderPath(Runtime.Code.BusinessLogic.Projects.Project project, string reportFolder)
		{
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
		/// Erstellt einen Anzeigetitel aus dem Dateinamen.
		/// </summary>
		/// <param name="file">Vorlagen-Datei.</param>
		/// <returns>Titel.</returns>
		private static string CreateTitle(FileInfo file)
		{
			// Example: "report-win-Summary.xls" gives "Summary"; both tokens are removed wherever
			// they appear.
			return Path.GetFileNameWithoutExtension(file.Name)
				.Replace(ReportTemplatePrefix, String.Empty, StringComparison.OrdinalIgnoreCase)
				.Replace(@"win-", String.Empty, StringComparison.OrdinalIgnoreCase);
		}
	}
}
