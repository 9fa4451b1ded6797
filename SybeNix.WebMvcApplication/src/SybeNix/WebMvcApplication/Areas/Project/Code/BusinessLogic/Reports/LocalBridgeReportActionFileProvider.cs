using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports
{
	/// <summary>
	/// Sucht HTML-Folgeaktionen der Fenster-Gegenseite anhand sicher benannter Dateien.
	/// </summary>
	internal static class LocalBridgeReportActionFileProvider
	{
		private const string ActionPrefix = "execute-";
		private const string WebActionPrefix = "execute-web-";

		/// <summary>
		/// Liefert alle gültigen HTML-Folgeaktionen eines Kontextes.
		/// </summary>
		/// <param name="project">Aktives Projekt.</param>
		/// <param name="reportFolder">Auswertungsordner relativ zum Template-Ordner.</param>
		/// <returns>Gefundene, sortierte Folgeaktionen.</returns>
		public static IReadOnlyList<LocalBridgeReportActionFile> GetFiles(Runtime.Code.BusinessLogic.Projects.Project project, string reportFolder)
		{
			List<LocalBridgeReportActionFile> result = new List<LocalBridgeReportActionFile>();
			HashSet<string> knownFileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			// The project folder is scanned before the global one, so project files shadow global
			// files of the same name.
			AddFiles(project.MakeTemplateFolderPath(reportFolder), result, knownFileNames);

			DirectoryInfo globalTemplateFolderPath = TryMakeGlobalFolderPath(project, reportFolder);
			AddFiles(globalTemplateFolderPath, result, knownFileNames);

			// Sorted by title for display, with the file name as a tiebreaker for equal titles.
			return result
				.OrderBy(action => action.Title, StringComparer.CurrentCultureIgnoreCase)
				.ThenBy(action => action.TemplateFileName, StringComparer.OrdinalIgnoreCase)
				.ToArray();
		}

		/// <summary>
		/// Liefert den globalen Template-Ordner ohne mitgelieferte Projektdateien als Fallback.
		/// </summary>
		/// <param name="project">Aktives Projekt.</param>
		/// <param name="reportFolder">Auswertungsordner.</param>
		/// <returns>Globaler Ordner oder <c>null</c>.</returns>
		private static DirectoryInfo TryMakeGlobalFolderPath(Runtime.Code.BusinessLogic.Projects.Project project, string reportFolder)
		{
			// Any exception while building the global path is treated as no global folder.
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
		/// <param name="file">Folgeaktions-Datei.</param>
		/// <returns>Titel.</returns>
		private static string CreateTitle(FileInfo file)
		{
			// Example: "execute-Rerun.html" gives the title "Rerun"; every "execute-" occurrence
			// is removed.
			return Path.GetFileNameWithoutExtension(file.Name)
				.Replace(ActionPrefix, String.Empty, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Ergänzt alle HTML-Folgeaktionen eines Ordners.
		/// </summary>
		/// <param name="templateFolderPath">Durchsuchter Ordner.</param>
		/// <param name="result">Sammler.</param>
		/// <param name="knownFileNames">Bereits gesehene Dateinamen; projektspezifische Dateien gewinnen.</param>
		private static void AddFiles(DirectoryInfo templateFolderPath, ICollection<LocalBridgeReportActionFile> result, ISet<string> knownFileNames)
		{
			if (templateFolderPath == null || !templateFolderPath.Exists)
				return;

			// "execute-web-" files and empty files are excluded; ordering by full path keeps which
			// duplicate wins predictable.
			foreach (FileInfo file in templateFolderPath.GetFiles(ActionPrefix + "*.html")
				.Where(file => file.Length > 0 && !file.Name.StartsWith(WebActionPrefix, StringComparison.OrdinalIgnoreCase))
				.OrderBy(file => file.FullName, StringComparer.OrdinalIgnoreCase))
			{
				// ActionId is the bare file name, so it is unique in the list after the duplicate
				// check.
				if (knownFileNames.Add(file.Name))
					result.Add(new LocalBridgeReportActionFile(file.Name, CreateTitle(file), file.Name));
			}
		}
	}
}
