/*
 * Builds the report, search and review lists that the web pages show for the current project.
 * Report menus combine report template files, looked up by extension in the project's template
 * folder and then the host's template folder, with the built-in reports. Search runs three capped
 * SQL LIKE queries over test cases, variants and suites. It merges the tables, optionally filters
 * rows with a regex and keeps only objects the user may view. The review and test result helpers
 * pass the current project's managers' results on to repeater collections.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.WebMain.Code.RepeaterItems.Base;
using SybeNix.WebMain.Code.RepeaterItems.TestCases;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using System.Text.RegularExpressions;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Search;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.WebMain.Code.RepeaterItems.Reports;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.RuntimeBase.Code.Collections;
using ZetaLongPaths;
using SybeNix.BuiltInReportsLibrary.Helper;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.WebMain.Code.BusinessLogic
{
	public static class ReportItemController
	{
		/// <summary>
		/// Gathers the repx template files and the built-in reports for one tree folder, stamping
		/// each entry with the same elementID and folder path. The combined list is sorted
		/// case-insensitively by menu text. Any exception is logged and rethrown, so callers never
		/// get a partial list.
		/// </summary>
		public static List<ReportingTreeItemContextMenuStripInformation> SelectReportItems(string relativeFolderPath, int elementID)
		{
			List<ReportingTreeItemContextMenuStripInformation> result = new List<ReportingTreeItemContextMenuStripInformation>();

			try
			{
				ZlpFileInfo[] reportFiles = FetchAllTemplateFolderRepxReportFiles(relativeFolderPath);
				result.AddRange(reportFiles.Select(file => new ReportingTreeItemContextMenuStripInformation { FullName = file.FullName, ElementID = elementID, RelativeFolderPath = relativeFolderPath }));

				result.AddRange(fetchBuiltInReports(relativeFolderPath, elementID));

				result.Sort((x, y) => ZlpExtensions.CompareNoCase(x.MenuText, y.MenuText));
			}
			catch (Exception ex)
			{
				LogCentral.Current.LogError(ex);
				throw;
			}

			return result;
		}

		/// <summary>
		/// Built-in reports have no file, so their report name goes into FullName and
		/// BuiltInReportType marks them apart from file-based entries.
		/// </summary>
		private static IEnumerable<ReportingTreeItemContextMenuStripInformation> fetchBuiltInReports(string relativeFolderPath, int elementID)
		{
			return WebFormsHost.Current.BuiltInReportCentral.GetAllReportsFor(relativeFolderPath).Select(i => new ReportingTreeItemContextMenuStripInformation { FullName = i.Name, BuiltInReportType = i.ReportType, ElementID = elementID, RelativeFolderPath = relativeFolderPath });
		}

		public static ZlpFileInfo[] FetchAllTemplateFolderDocReportFiles(string relativeFolderPath)
		{
			return doFetchAllTemplateFolderReportFiles(relativeFolderPath, "doc");
		}

		public static ZlpFileInfo[] FetchAllTemplateFolderXlsReportFiles(string relativeFolderPath)
		{
			return doFetchAllTemplateFolderReportFiles(relativeFolderPath, "xls");
		}

		public static ZlpFileInfo[] FetchAllTemplateFolderRepxReportFiles(string relativeFolderPath)
		{
			return doFetchAllTemplateFolderReportFiles(relativeFolderPath, "repx");
		}

		public static ZlpFileInfo[] FetchAllTemplateFolderRdlcReportFiles(string relativeFolderPath)
		{
			return doFetchAllTemplateFolderReportFiles(relativeFolderPath, "rdlc");
		}

		public static ZlpFileInfo[] FetchAllTemplateFolderHtmlReportFiles(string relativeFolderPath)
		{
			return doFetchAllTemplateFolderReportFiles(relativeFolderPath, "html");
		}

		/// <summary>
		/// Collects files named "report-*.{extension}" from the project template folder first and
		/// then from the host template folder. A host file is skipped when a project file already
		/// has the same name, compared case-insensitively, so project templates override host ones.
		/// Names starting with "report-win-" are excluded from both sources.
		/// </summary>
		public static ZlpFileInfo[] doFetchAllTemplateFolderReportFiles(string relativeFolderPath, string extension)
		{
			List<ZlpFileInfo> result = new List<ZlpFileInfo>();
			// The template folders are named in lower case (Resources/en/testplan), the tree's types are not.
			relativeFolderPath = relativeFolderPath.ToLowerInvariant();

			var templateFolderPath = WebFormsHost.Current.CurrentProject.MakeTemplateFolderPath(relativeFolderPath);
			if (templateFolderPath != null)
			{
				ZlpFileInfo[] reportFiles = new ZlpDirectoryInfo(templateFolderPath.FullName).GetFiles($"report-*.{extension}");
				// The result is empty here, so project files need no duplicate check.
				result.AddRange(reportFiles.Where(file => !file.Name.StartsWith("report-win-")));
			}

			// If the host check fails, the error is logged and templateFolderPath still holds the
			// project folder. The second pass then rescans it, and every file is dropped as a
			// duplicate.
			if (WebFormsHost.Current.CheckTemplateFolderPath(relativeFolderPath))
				templateFolderPath = WebFormsHost.Current.MakeTemplateFolderPath(relativeFolderPath);
			else
				LogCentral.Current.LogError(WebFormsHost.Current.GetMakeTemplateFolderPathExceptionMessage(relativeFolderPath));

			if (templateFolderPath != null)
			{
				ZlpFileInfo[] reportFiles = new ZlpDirectoryInfo(templateFolderPath.FullName).GetFiles($"report-*.{extension}");
				foreach (var reportFile in reportFiles)
				{
					ZlpFileInfo reportFile1 = reportFile;
					if (result.FindIndex((x) => reportFile1.Name.EqualsNoCase(x.Name)) < 0 && !reportFile1.Name.StartsWith("report-win-"))
						result.Add(reportFile);
				}

				// Sorting happens only inside this block, so when both folder lookups give null
				// the empty list is returned unsorted.
				result.Sort((x, y) => ZlpExtensions.CompareNoCase(x.FullName, y.FullName));
			}

			return result.ToArray();
		}
	}

	public class SearchManager : DBObjectsManagerBase
	{
		public SearchManager() : base(WebFormsHost.Current.CurrentProject)
		{

		}

		/// <summary>
		/// Only SearchIn.All builds queries; for any other value the returned list is empty. The
		/// unescaped text is kept in searchFor for the regex filter, while searchInfo.SearchFor is
		/// rewritten in place and the caller sees the escaped value.
		/// </summary>
		public IList<ISearchResultItem> SearchSubStringInTestLibrary(SearchInfo searchInfo)
		{
			string searchFor = searchInfo.SearchFor;

			List<ISearchResultItem> result = new List<ISearchResultItem>();

			// convert it to sql format (legacy version)
			searchInfo.SearchFor = searchInfo.SearchFor.Replace("'", "''");
			// Brackets make LIKE wildcards literal. For example, "50%_off" becomes "50[%][_]off",
			// and "O'Neil" becomes "O''Neil" after the quote doubling above.
			searchInfo.SearchFor = searchInfo.SearchFor.Replace("%", "[%]");
			searchInfo.SearchFor = searchInfo.SearchFor.Replace("_", "[_]");

			bool useTestVariants = WebFormsHost.Current.CurrentProject.Settings.UseTestVariants;

			List<MyTuple<string, string>> sqlTablePairList = new List<MyTuple<string, string>>();

			if (searchInfo.SearchIn == SearchIn.All)
			{

				// Every query aliases its columns to the same F_ names and numbered SearchInNN_
				// text columns, so the tables can be merged and read by fillTableToResultList. TOP
				// 50 caps each source, so up to 150 rows are merged before filtering.
				string sqlTestCases = string.Format(
@"
							SELECT TOP 50 
								[TestCases].[Title] AS F_Name,
								'{1}' AS F_UserReadableType, 
								'{2}' AS F_ImageKey, 
								[TestCases].[ID] AS F_ID, 
								'TestCases' AS F_TableName,
								[TestCases].[UNIQUEID] AS F_UniqueID,
								[TestCases].[Description] AS SearchIn01_, 
								[TestCases].[Title] AS SearchIn02_, 
								[TestCases].[TestStepsDescription] AS SearchIn03_, 
								[TestCases].[PrerequisitesDescription] AS SearchIn04_, 
								[TestCases].[ExpectedResultsDescription] AS SearchIn05_, 
								[TestCases].[Description] AS SearchIn06_
							FROM [TestCases]
							WHERE [TestCases].[ID] = {3}
							OR [TestCases].[Description] LIKE '%{0}%'
							OR [TestCases].[Title] LIKE '%{0}%'
							OR [TestCases].[TestStepsDescription] LIKE '%{0}%'
							OR [TestCases].[PrerequisitesDescription] LIKE '%{0}%'
							OR [TestCases].[ExpectedResultsDescription] LIKE '%{0}%'
							OR [TestCases].[Description] LIKE '%{0}%'
                            OR EXISTS (SELECT 1 FROM [TAGS] WHERE [TAGS].[OwningID]=[TestCases].[ID] AND [TAGS].[OwningType]='TestCases' AND [TAGS].[Tag]  LIKE '%{0}%'
							ESCAPE '\')",
					searchInfo.SearchFor, new TestCase().UserReadableObjectType, "testcase", ConvertHelper.ToInt32(searchInfo.SearchFor)
				);
				sqlTablePairList.Add(new MyTuple<string, string>(sqlTestCases, "TestCases"));

				// Variants have no title, so "-" is their name. When test variants are off, they
				// are labelled and iconed as test cases.
				string sqlTestCaseVariants = string.Format(
					@"
							SELECT TOP 50 
								'-' AS F_Name, 
								'{1}' AS F_UserReadableType, 
								'{2}' AS F_ImageKey, 
								[ID] AS F_ID, 
								'TestCaseVariants' AS F_TableName,
								[UNIQUEID] AS F_UniqueID,
								[TestStepsDescription] AS SearchIn01_, 
								[PrerequisitesDescription] AS SearchIn02_, 
								[ExpectedResultsDescription] AS SearchIn03_
							FROM [TestCaseVariants]
							WHERE [TestCaseVariants].[TestStepsDescription] LIKE '%{0}%'
							OR [TestCaseVariants].[PrerequisitesDescription] LIKE '%{0}%'
							OR [TestCaseVariants].[ExpectedResultsDescription] LIKE '%{0}%'
                            ESCAPE '\'
							",
					searchInfo.SearchFor, useTestVariants ? new TestCaseVariant().UserReadableObjectType : new TestCase().UserReadableObjectType, useTestVariants ? "variant" : "testcase"
				);
				sqlTablePairList.Add(new MyTuple<string, string>(sqlTestCaseVariants, "TestCaseVariants"));

				string sqlTestUnits = string.Format
					(
					 @"
							SELECT TOP 50 
								[Title] AS F_Name, 
								'{1}' AS F_UserReadableType, 
								'{2}' AS F_ImageKey, 
								[ID] AS F_ID, 
								'TestSuits' AS F_TableName,
								[UNIQUEID] AS F_UniqueID,
								[Title] AS SearchIn01_, 
								[Description] AS SearchIn02_
							FROM [TestSuits]
							WHERE [TestSuits].[Title] LIKE '%{0}%'
							OR [TestSuits].[Description] LIKE '%{0}%'
                            ESCAPE '\'
							",
					 searchInfo.SearchFor, new TestUnit().UserReadableObjectType, "testunit"
					);
				sqlTablePairList.Add(new MyTuple<string, string>(sqlTestUnits, "TestSuits"));

				DataTable resultTable = null;

				foreach (var sqlTablePair in sqlTablePairList)
				{
					// The second tuple item names the table used as the cache key for the query.
					var table = WebFormsHost.Current.CurrentProject.DataQuerier.ExecuteTable(sqlTablePair.Item1,
						new DataCacheInformation(sqlTablePair.Item2));
					// The first table becomes the merge target, and later tables are merged into
					// it.
					if (resultTable == null)
						resultTable = table;
					else
						mergeTables(resultTable, table);
				}

				fillTableToResultList(ref result, resultTable, searchFor, searchInfo);
			}

			return result;
		}

		private void mergeTables(DataTable tableToMergeInto, DataTable tableToMergeFrom)
		{
			// Null or empty tables are skipped, so a query with no hits leaves the accumulated
			// table unchanged.
			if (tableToMergeFrom != null && tableToMergeFrom.Rows.Count > 0)
				tableToMergeInto.Merge(tableToMergeFrom);
		}

		/// <summary>
		/// Turns merged rows into result items. When case-sensitive or whole-word search is
		/// requested, the SQL hits are checked again in memory, because LIKE alone cannot enforce
		/// either option.
		/// </summary>
		private void fillTableToResultList(ref List<ISearchResultItem> result, DataTable table, string originalSearchFor, SearchInfo searchInfo)
		{
			string regExPattern = string.Empty;

			RegexOptions regexOption = RegexOptions.None;

			if (searchInfo.SearchCaseSensitive || searchInfo.SearchWholeWords)
			{
				// With whole words, "run" matches "test run" but not "rerun", since \b needs a
				// word boundary on both sides of the escaped text.
				if (searchInfo.SearchWholeWords)
					regExPattern = "\\b" + StringHelper.EscapeRXPattern(originalSearchFor) + "\\b";
				else

					regExPattern = StringHelper.EscapeRXPattern(originalSearchFor);

				if (searchInfo.SearchCaseSensitive)
					regexOption = RegexOptions.Singleline;
				else
					regexOption = RegexOptions.IgnoreCase | RegexOptions.Singleline;
			}

			// When neither option is set, the pattern stays empty and the options stay None. The
			// regex is then built but never consulted, because the same condition guards its use
			// below.
			Regex searchRX = new Regex(regExPattern, regexOption);

			if (table != null)
				foreach (DataRow row in table.Rows)
				{
					bool add = true;

					if (searchInfo.SearchCaseSensitive || searchInfo.SearchWholeWords)
					{
						string search = string.Empty;
						// Joins the numbered SearchIn columns with spaces, stopping at the first
						// column the table does not contain. The spaces keep words from different
						// columns from running together for \b matching.
						for (int i = 1; i <= 7; i++)
						{
							string name = $"SearchIn{i:00}_";
							if (!table.Columns.Contains(name))
								break;

							search = search + " " + DBHelper.ReadFieldString(row[name]);
						}

						if (!searchRX.IsMatch(search))
							add = false;
					}

					if (add)
					{
						// The helper values read with an empty default are trimmed before being
						// stored.
						SearchResultItem item = new SearchResultItem(Project) { ID = DBHelper.ReadFieldInteger(row["F_ID"]), UniqueID = DBHelper.ReadFieldString(row["F_UniqueID"]), TableName = DBHelper.ReadFieldString(row["F_TableName"], string.Empty).Trim(), UserReadableType = DBHelper.ReadFieldString(row["F_UserReadableType"], string.Empty).Trim(), ImageKey = DBHelper.ReadFieldString(row["F_ImageKey"], string.Empty).Trim() };

						// The object must be viewable with the full tree checked. Calculate runs
						// only for items that pass, so rows the user may not see cost no further
						// work.
						if (Project.ObjectPermissionManager.HasUserPermissionOnObject(searchInfo.User, item.FactorDBObject(Project),
							AllowedObjectPermissions.View, ChildCheckMode.CheckFullTree))
						{
							item.Calculate();

							result.Add(item);
						}
					}
				}
		}
	}

	public static class TestCaseReviewController
	{
		/// <summary>
		/// If no user is logged in, this returns an empty collection and the review manager is
		/// never called.
		/// </summary>
		public static TestCaseRepeaterItemCollection GetTestCaseToReviewForCurrentUser()
		{
			var loggedInUser = WebFormsHost.Current.CurrentProject.Settings.CurrentUser;
			if (loggedInUser != null)
			{
				// Review items are fetched by the test case review table name, and Cast throws
				// InvalidCastException if any returned item is not a TestCase.
				var itemsList = WebFormsHost.Current.CurrentProject.ReviewManager.GetItemsToReviewForUser(loggedInUser,
					new TestCase().ReviewItemTableName);

				TestCaseRepeaterItem[] itemsArray = RepeaterItemCollectionBase<TestCaseRepeaterItem, TestCase>.GetItemsFromArray(
					itemsList.Cast<TestCase>().ToArray());

				return new TestCaseRepeaterItemCollection(itemsArray);
			}
			else
			{
				return new TestCaseRepeaterItemCollection();
			}
		}
	}

	public static class TestResultModel
	{
		/// <summary>
		/// Delegates directly to the current project's test run manager.
		/// </summary>
		public static TestResultCollection SelectAllTestResults()
		{
			return WebFormsHost.Current.CurrentProject.TestRunManager.GetAllTestResults();
		}
	}
}
