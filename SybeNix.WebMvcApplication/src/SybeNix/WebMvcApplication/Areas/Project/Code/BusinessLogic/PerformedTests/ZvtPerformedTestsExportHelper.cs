/*
 * Writes the performed-tests dashboard as one CSV document with three sections in a fixed order:
 * summary, result distribution and cumulated rows. Each section is a title row, a header row from
 * the labels and one row per model item. A row with no values separates the sections. All rows are
 * appended through CsvExportHelper.AppendRow into one StringBuilder, whose text is passed to
 * ToUtf8WithBom to produce the returned bytes.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Localized titles and column headers, one string per field. The Excel export reads the same
/// record, so a new column needs a label here and entries in both exporters.
/// </summary>
public sealed record PerformedTestsDashboardCsvExportLabels(
	string SummaryTitle,
	string Name,
	string Value,
	string ResultDistributionTitle,
	string Result,
	string Count,
	string Percent,
	string CumulatedResultsTitle,
	string Date,
	string Environment,
	string Path,
	string TestCase,
	string Variant,
	string Description,
	string BugTrackerId,
	string Duration,
	string Tester);

public static class PerformedTestsDashboardCsvExportHelper
{
	public static byte[] CreateCsv(
		SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsDashboardViewModel model,
		PerformedTestsDashboardCsvExportLabels labels)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		AppendSummary(builder, model, labels);
		// AppendRow with no values adds the row that separates this section from the next.
		SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.CsvExportHelper.AppendRow(builder);
		AppendResultDistribution(builder, model, labels);
		SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.CsvExportHelper.AppendRow(builder);
		AppendCumulatedRows(builder, model, labels);

		return SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.CsvExportHelper.ToUtf8WithBom(builder.ToString());
	}

	private static void AppendSummary(
		System.Text.StringBuilder builder,
		SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsDashboardViewModel model,
		PerformedTestsDashboardCsvExportLabels labels)
	{
		SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.CsvExportHelper.AppendRow(builder, labels.SummaryTitle);
		SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.CsvExportHelper.AppendRow(builder, labels.Name, labels.Value);

		foreach (SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsDashboardSummaryItemViewModel item in model.Summary)
		{
			SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.CsvExportHelper.AppendRow(builder, item.Name, item.Value);
		}
	}

	private static void AppendResultDistribution(
		System.Text.StringBuilder builder,
		SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsDashboardViewModel model,
		PerformedTestsDashboardCsvExportLabels labels)
	{
		SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.CsvExportHelper.AppendRow(builder, labels.ResultDistributionTitle);
		SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.CsvExportHelper.AppendRow(builder, labels.Result, labels.Count, labels.Percent);

		foreach (SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsDashboardResultDistributionItemViewModel item in model.ResultDistribution)
		{
			// Count and Percent become text in the current UI culture. N2 gives two decimals with
			// group separators, so 1234.567 is written as 1,234.57 under en-US and as 1.234,57
			// under de-DE.
			SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.CsvExportHelper.AppendRow(
				builder,
				item.Result,
				item.Count.ToString(System.Globalization.CultureInfo.CurrentUICulture),
				item.Percent.ToString("N2", System.Globalization.CultureInfo.CurrentUICulture));
		}
	}

	private static void AppendCumulatedRows(
		System.Text.StringBuilder builder,
		SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsDashboardViewModel model,
		PerformedTestsDashboardCsvExportLabels labels)
	{
		SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.CsvExportHelper.AppendRow(builder, labels.CumulatedResultsTitle);
		SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.CsvExportHelper.AppendRow(
			builder,
			labels.Date,
			labels.Result,
			labels.Environment,
			labels.Path,
			labels.TestCase,
			labels.Variant,
			labels.Description,
			labels.BugTrackerId,
			labels.Duration,
			labels.Tester);
	
		// Values go in the same order as the header row above. AppendRow receives them as they
		// are, whereas the Excel export formats each one with ToExportValue.
		foreach (SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsDashboardCumulatedRowViewModel row in model.CumulatedRows)
		{
			SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.CsvExportHelper.AppendRow(
				builder,
				row.Date,
				row.Result,
				row.Environment,
				row.Path,
				row.TestCase,
				row.Variant,
				row.Description,
				row.BugTrackerId,
				row.Duration,
				row.Tester);
		}
	}
}
