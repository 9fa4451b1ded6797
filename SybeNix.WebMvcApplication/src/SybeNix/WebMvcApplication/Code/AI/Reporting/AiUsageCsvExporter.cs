using System.Globalization;
using System.Text;

namespace SybeNix.WebMvcApplication.Code.AI.Reporting;

/// <summary>
/// Exports AI execution and usage rows as a UTF-8 CSV report.
/// </summary>
public static class AiUsageCsvExporter
{
	/// <summary>
	/// Exports the supplied rows as UTF-8 CSV bytes with a stable header order.
	/// </summary>
	/// <param name="items">The rows to export.</param>
	/// <returns>UTF-8 CSV bytes.</returns>
	public static byte[] Export(IReadOnlyList<AiExecutionReportItem> items)
	{
		ArgumentNullException.ThrowIfNull(items);

		StringBuilder builder = new();
		AppendRow(builder, Headers);
		foreach (var item in items)
		{
			var values = Values(item);
			AppendRow(builder, values.Select(Format));
		}

		// Passing true makes GetPreamble return the UTF-8 byte order mark, which spreadsheet programs
		// use to detect the encoding.
		var preamble = new UTF8Encoding(true);
		return [.. preamble.GetPreamble(), .. preamble.GetBytes(builder.ToString())];
	}

	/// <summary>
	/// The order must match Values item for item, because both CSV and workbook columns are paired
	/// by position.
	/// </summary>
	private static readonly string[] Headers =
	[
		"ExecutionId", "CreatedUtc", "StartedUtc", "CompletedUtc", "DurationMilliseconds", "Status",
		"ScenarioId", "ProfileId", "ProviderKind", "DataZone", "CallerKind", "UserReference",
		"ProjectReference", "CorrelationId", "InputTokens", "OutputTokens", "TotalTokens",
		"ReasoningTokens", "CacheReadTokens", "CacheWriteTokens", "CostAmount", "CostCurrency",
		"CostSource", "ErrorCode"
	];

	private static void AppendRow(StringBuilder target, IEnumerable<string?> values)
	{
		// Fields are separated by semicolons rather than commas, so a field that contains a
		// semicolon must be quoted by Escape.
		target.AppendLine(string.Join(';', values.Select(Escape)));
	}

	private static string Escape(string? value)
	{
		var result = value ?? string.Empty;

		// Neutralise formula injection for spreadsheet consumers. A leading apostrophe is the
		// standard, non-executing marker; CSV quoting/escaping still preserves valid separators.
		if (result.Length > 0 && result[0] is '=' or '+' or '-' or '@')
		{
			result = "'" + result;
		}

		// Quoting applies after the apostrophe prefix, so a value like "=a;b" becomes "'=a;b"
		// inside quotes, and embedded quotes are doubled.
		return result.IndexOfAny([';', '"', '\r', '\n']) < 0
			? result
			: "\"" + result.Replace("\"", "\"\"", StringComparison.Ordinal) + "\"";
	}

	private static object?[] Values(AiExecutionReportItem item) => [
		item.ExecutionId.ToString("D"), item.CreatedUtc, item.StartedUtc, item.CompletedUtc,
		item.DurationMilliseconds, item.Status.DeclaredName(), item.ScenarioId, item.ProfileId,
		item.ProviderKind.DeclaredName(), item.DataZone.DeclaredName(), item.CallerKind.DeclaredName(),
		item.UserReference, item.ProjectReference, item.CorrelationId, item.InputTokens,
		item.OutputTokens, item.TotalTokens, item.ReasoningTokens, item.CacheReadTokens,
		item.CacheWriteTokens, item.CostAmount, item.CostCurrency, item.CostSource?.ToString(), item.ErrorCode
	];

	private static string? Format(object? value)
	{
		if (value is DateTime timestamp)
		{
			// The round-trip "O" format keeps full precision and does not depend on culture.
			return timestamp.ToString("O", CultureInfo.InvariantCulture);
		}

		// Invariant culture keeps decimal points as '.', so a cost of 1,5 in some locales is
		// written as 1.5. A null value becomes an empty field.
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Exports the supplied rows as XLSX bytes with the stable columns.
	/// </summary>
	public static byte[] ExportWorkbook(IReadOnlyList<AiExecutionReportItem> items)
	{
		// The workbook receives the raw values, so the CSV escaping and formatting above do not
		// apply here.
		return Code.Reporting.ReportTableWorkbook.Create(Headers, items.Select(Values));
	}
}
