/*
 * Merges a Word template with the stored data tables into a PDF in the system temp folder and
 * returns that file's location. The field callback resolves field names using the current project
 * and user taken from MainHost.
 */
#region Using Directives

using System;
using System.Data;
using System.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Main.AppHost;
using SybeNix.Main.Print;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordProcessing;
using ZetaShortPaths;

#endregion

namespace SybeNix.Main.MailMerge
{
	/// <summary>
	/// Creates a PDF document from a Word template by mail merge.
	/// </summary>
	class WordMailMergeHelper
	{
		private FileInfo fiTemplateWordFilePath;
		private DataTable dtTableForExecute;
		/// <summary>
		/// Optional table; when null, no extra merge tables are passed on.
		/// </summary>
		private DataTable dtTablekForExecuteWithRegions;

		public WordMailMergeHelper(FileInfo templateWordFilePath, DataTable tableForExecute, DataTable tableForExecuteWithRegions)
		{
			fiTemplateWordFilePath = templateWordFilePath;
			dtTableForExecute = tableForExecute;
			dtTablekForExecuteWithRegions = tableForExecuteWithRegions;
		}

		public FileInfo GeneratePdfFile()
		{
			LogCentral.Current.LogInfo(
				$"Generating Word document with DevExpress RichEdit, version '{typeof(DevExpress.XtraRichEdit.RichEditDocumentServer).Assembly.GetName().Version}'.");

			// The name comes from PrintingHelper.CurrentDateAsFileName. Nothing here deletes the
			// file, so the caller handles it afterwards.
			FileInfo fi = new FileInfo(ZspPathHelper.Combine(Path.GetTempPath(), PrintingHelper.CurrentDateAsFileName + ".pdf"));

			LogCentral.Current.LogInfo($"About to write Adobe PDF document to file path '{fi}'.");

			// A null region table becomes a null array, not an array holding one null entry.
			DataTable[] extraMergeTables = dtTablekForExecuteWithRegions == null
				? null
				: new[] { dtTablekForExecuteWithRegions };

			RichEditMailMergeHelper.ExecuteMailMergeToPdf(
				fiTemplateWordFilePath,
				dtTableForExecute,
				extraMergeTables,
				fieldName => MailMergeDynamicHtmlFieldResolver.Resolve(
					MainHost.Current.CurrentProject,
					MainHost.Current.CurrentUser,
					fieldName),
				fi);

			return fi;
		}
	}
}
