/*
 * Packs a main and a details DataTable into an in-memory zip as main.csv and details.csv. It
 * returns the archive bytes together with each table's row count. A null table yields an entry
 * holding only ToUtf8WithBom of an empty string, and a count of 0.
 */
using System.Data;
using System.IO.Compression;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed record PerformedTestsReportDataExport(
	byte[] Content,
	int MainRowCount,
	int DetailRowCount)
{
}

public static class PerformedTestsReportDataExportHelper
{
	public static PerformedTestsReportDataExport CreateZip(DataTable mainTable, DataTable detailsTable)
	{
		using var memoryStream = new MemoryStream();

		// leaveOpen is true so the stream survives the archive's disposal, which writes the zip's
		// closing records; ToArray must therefore run after this block.
		using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
		{
			AddCsvEntry(archive, "main.csv", mainTable);
			AddCsvEntry(archive, "details.csv", detailsTable);
		}

		return new PerformedTestsReportDataExport(
			memoryStream.ToArray(),
			mainTable?.Rows.Count ?? 0,
			detailsTable?.Rows.Count ?? 0);
	}

	private static void AddCsvEntry(ZipArchive archive, string name, DataTable? table)
	{
		ZipArchiveEntry entry = archive.CreateEntry(name, CompressionLevel.Fastest);
		using Stream entryStream = entry.Open();

		byte[] content = CreateCsv(table);
		entryStream.Write(content, 0, content.Length);
	}

	private static byte[] CreateCsv(DataTable? table)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		if (table == null)
		{
			return SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.CsvExportHelper.ToUtf8WithBom(string.Empty);
		}

		// A header row is built from the column names, then one row per data row with each value
		// formatted in the current UI culture.
		SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.CsvExportHelper.AppendRow(
			builder,
			table.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToArray());

		foreach (DataRow row in table.Rows)
		{
			SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.CsvExportHelper.AppendRow(
				builder,
				table.Columns.Cast<DataColumn>()
					.Select(column => Convert.ToString(row[column], System.Globalization.CultureInfo.CurrentUICulture))
					.ToArray());
		}

		return SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.CsvExportHelper.ToUtf8WithBom(builder.ToString());
	}
}
