/*
 * Builds the standard performed-tests report for one operation category and exports it as html,
 * pdf or xlsx. GetParameters offers result, column, sort, descending, filter and hideEmpty
 * parameters, with the result choices read from the project's current test results. Generate
 * checks the format, builds the full dashboard for the context's scope object and resolves the
 * chosen columns. It then filters and sorts the cumulated rows, turns each row into one string per
 * column and hands a single section plus a summary to the export helper. Both paths call
 * GetResultChoices, so the results offered and the results accepted during filtering come from the
 * same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.PlugInConnector.Specific.Reporting.Web;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports.Web
{
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

	/// <summary>
	/// Generates the built-in standard report.
	/// </summary>
	internal sealed class BuiltInStandardWebReportProvider : IWebReportProvider
	{
		/// <summary>
		/// Initializes a new built-in standard report provider.
		/// </summary>
		/// <param name="key">Stable report key.</param>
		/// <param name="category">Supported operation category.</param>
		public BuiltInStandardWebReportProvider(string key, string category)
		{
			// ValidateFormat checks requests against this Formats list, so a format added here is
			// accepted there.
			Descriptor = new WebReportDescriptor
				(
					key,
					BuiltInWebReportText.StandardReport,
					new[] { category },
					new[] { "html", "pdf", "xlsx" }
				);
		}

		/// <summary>
		/// Gets the report descriptor.
		/// </summary>
		public WebReportDescriptor Descriptor { get; }

		/// <summary>
		/// Gets report parameters based on the back-end state at the moment of the request.
		/// </summary>
		public IReadOnlyList<WebReportParameterDefinition> GetParameters(IWebReportContext context)
		{
			Project project = (Project)context.Project;
			// The default for results is every choice value, so all results start out selected.
			IReadOnlyList<WebReportParameterChoice> resultChoices = GetResultChoices(project);
			// The same choices feed both the columns and the sort parameters, so any displayable
			// column can also be the sort key.
			WebReportParameterChoice[] columnChoices = BuiltInWebReportColumns.All
				.Select(x => new WebReportParameterChoice(x.Key, x.Title))
				.ToArray();

			return new[]
			{
				new WebReportParameterDefinition
					(
						"results",
						BuiltInWebReportText.Results,
						WebReportParameterType.MultiChoice,
						true,
						resultChoices,
						resultChoices.Select(x => x.Value).ToArray()
					),
				new WebReportParameterDefinition
					(
						"columns",
						BuiltInWebReportText.Columns,
						WebReportParameterType.MultiChoice,
						true,
						columnChoices,
						BuiltInWebReportColumns.Defaults
					),
				new WebReportParameterDefinition
					(
						"sort",
						BuiltInWebReportText.SortBy,
						WebReportParameterType.Choice,
						false,
						columnChoices,
						new[] { "date" }
					),
				new WebReportParameterDefinition("descending", BuiltInWebReportText.Descending, WebReportParameterType.Boolean, false),
				new WebReportParameterDefinition("filter", BuiltInWebReportText.FilterText, WebReportParameterType.String, false),
				new WebReportParameterDefinition("hideEmpty", BuiltInWebReportText.HideEmptyRows, WebReportParameterType.Boolean, false)
			};
		}

		/// <summary>
		/// Generates and exports the standard report.
		/// </summary>
		public WebReportResult Generate(IWebReportContext context, WebReportRequest request)
		{
			// The format is checked before any project data is loaded.
			ValidateFormat(request.Format);

			Project project = (Project)context.Project;
			User user = (User)context.User;
			// A null dashboard for the scope object becomes an InvalidOperationException rather
			// than an empty report.
			var dashboard = new ViewModelHelpers.PerformedTests.PerformedTestsDashboardViewModelHelper(project, user)
				.CreateFullReportDashboard(context.ScopeObject)
				?? throw new InvalidOperationException("The report data is not available for the selected object.");
			IReadOnlyList<BuiltInWebReportColumn> columns = GetSelectedColumns(request);
			IReadOnlyList<ViewModels.PerformedTests.PerformedTestsDashboardCumulatedRowViewModel> rows = ApplyFilters
				(
					dashboard.CumulatedRows,
					request,
					project,
					columns
				);
			// Cells follow the column order, and a null column value becomes an empty string so
			// the document never holds null cells.
			string[][] rowValues = rows.Select
				(
					row => columns.Select
						(
							column => column.GetValue(row) ?? String.Empty
						).ToArray()
				).ToArray();

			List<KeyValuePair<string, string>> summaryItems = dashboard.Summary
				.Select(x => new KeyValuePair<string, string>(x.Name, x.Value))
				.ToList();
			// Total counts the rows left after filtering, not all dashboard rows.
			summaryItems.Add(new KeyValuePair<string, string>(BuiltInWebReportText.Total, rows.Count.ToString()));

			var document = new BuiltInWebReportDocument
				(
					Descriptor.Title,
					context.ContextTitle,
					summaryItems,
					new[] { new BuiltInWebReportSection(BuiltInWebReportText.Results, columns, rowValues) }
				);

			return BuiltInWebReportExportHelper.CreateResult
				(
					document,
					request.Format,
					context.BaseUrl,
					$"{project.TitleIntelligent} - {context.ContextTitle} - {Descriptor.Title}"
				);
		}

		private static IReadOnlyList<WebReportParameterChoice> GetResultChoices(Project project)
		{
			var choices = project.TestResultManager.GetAllTestResults()
				.Select(x => new WebReportParameterChoice(x.Name, x.Name))
				.ToList();
			// Rows without a result can be selected too: the empty result is added first, under
			// the NoResult label, unless a result with the same name, ignoring case, already
			// exists.
			string emptyResultName = TestResult.GetEmpty(project).Name;
			if (choices.Any(x => StringComparer.OrdinalIgnoreCase.Equals(x.Value, emptyResultName)) == false)
				choices.Insert(0, new WebReportParameterChoice(emptyResultName, BuiltInWebReportText.NoResult));
			return choices;
		}

		private static IReadOnlyList<BuiltInWebReportColumn> GetSelectedColumns(WebReportRequest request)
		{
			IReadOnlyList<string> selectedKeys = request.GetValues("columns");
			// An empty column selection falls back to the default columns.
			if (selectedKeys.Count == 0)
				selectedKeys = BuiltInWebReportColumns.Defaults;

			var columns = selectedKeys.Select(BuiltInWebReportColumns.Find)
				.Where(x => x != null)
				.Cast<BuiltInWebReportColumn>()
				.ToArray();
			// Find drops unknown keys, so a shortfall against the distinct keys means bad input:
			// "date" plus an unknown key gives 1 column against 2 keys and throws. "date" twice
			// gives 2 columns against 1 distinct key, so repeats throw too.
			if (columns.Length == 0 || columns.Length != selectedKeys.Distinct(StringComparer.OrdinalIgnoreCase).Count())
				throw new ArgumentException("The selected report columns are invalid.");
			return columns;
		}

		private static IReadOnlyList<ViewModels.PerformedTests.PerformedTestsDashboardCumulatedRowViewModel> ApplyFilters
			(
				IEnumerable<ViewModels.PerformedTests.PerformedTestsDashboardCumulatedRowViewModel> source,
				WebReportRequest request,
				Project project,
				IReadOnlyList<BuiltInWebReportColumn> columns
			)
		{
			HashSet<string> knownResults = GetResultChoices(project)
				.Select(x => x.Value)
				.ToHashSet(StringComparer.OrdinalIgnoreCase);
			// No results selected means every known result, while any value outside the known list
			// is rejected.
			HashSet<string> selectedResults = request.GetValues("results").ToHashSet(StringComparer.OrdinalIgnoreCase);
			if (selectedResults.Count == 0)
				selectedResults = knownResults;
			if (selectedResults.IsSubsetOf(knownResults) == false)
				throw new ArgumentException("The selected test results are invalid.");

			// The set's case-insensitive comparer also applies when matching each row's Result.
			IEnumerable<ViewModels.PerformedTests.PerformedTestsDashboardCumulatedRowViewModel> rows = source
				.Where(x => selectedResults.Contains(x.Result));

			string searchText = request.GetValue("filter")?.Trim();
			if (String.IsNullOrWhiteSpace(searchText) == false)
			{
				// The search text is matched as a culture-aware, case-insensitive substring
				// against every column, not just the selected ones.
				rows = rows.Where
					(
						row => BuiltInWebReportColumns.All.Any
							(
								column => (column.GetValue(row) ?? String.Empty).Contains(searchText, StringComparison.CurrentCultureIgnoreCase)
							)
					);
			}

			// hideEmpty keeps a row only if at least one selected column has non-whitespace text.
			if (request.GetBoolean("hideEmpty"))
			{
				rows = rows.Where
					(
						row => columns.Any(column => String.IsNullOrWhiteSpace(column.GetValue(row)) == false)
					);
			}

			// A missing or unknown sort key leaves rows in dashboard order. Sorting runs last and
			// compares the column's string values.
			BuiltInWebReportColumn sortColumn = BuiltInWebReportColumns.Find(request.GetValue("sort"));
			if (sortColumn != null)
			{
				rows = request.GetBoolean("descending")
					? rows.OrderByDescending(x => sortColumn.GetValue(x), StringComparer.CurrentCultureIgnoreCase)
					: rows.OrderBy(x => sortColumn.GetValue(x), StringComparer.CurrentCultureIgnoreCase);
			}

			// The lazy query runs once here, so the returned count and the exported rows agree.
			return rows.ToArray();
		}

		private void ValidateFormat(string format)
		{
			// Formats match ignoring case, so "PDF" is accepted.
			if (Descriptor.Formats.Contains(format, StringComparer.OrdinalIgnoreCase) == false)
				throw new ArgumentException("Unsupported report format '" + format + "'.", nameof(format));
		}
	}
}
