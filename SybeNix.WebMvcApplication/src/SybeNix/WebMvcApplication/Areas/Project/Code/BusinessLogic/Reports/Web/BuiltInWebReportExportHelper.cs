/*
 * Turns a report document into downloadable bytes with a content type, a file name and an
 * inline-display flag. CreateResult picks the output by a case-insensitive format name. HTML is
 * the renderer's markup encoded as UTF-8, and PDF converts that same markup through
 * HtmlToPdfGenerator in a temporary folder created for each call. XLSX builds a DevExpress
 * workbook with one worksheet per section.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.Spreadsheet;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.Helper;
using SybeNix.PlugInConnector.Specific.Reporting;
using SybeNix.PlugInConnector.Specific.Reporting.Web;
using SybeNix.RuntimeBase.Code.HtmlToPdf;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports.Web;

using DocumentFormat = DevExpress.Spreadsheet.DocumentFormat;

internal static class BuiltInWebReportExportHelper
{
	public const string XlsxContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

	public static WebReportResult CreateResult(BuiltInWebReportDocument document, string format, string baseUrl, string fileNameStem)
	{
		// The stem is cleaned once, and only the extension differs between formats.
		string fileNameWithoutExtension = fileNameStem.MakeValidFileName();
		if (string.Equals(format, "html", StringComparison.OrdinalIgnoreCase))
		{
			return new WebReportResult(Encoding.UTF8.GetBytes(BuiltInWebReportHtmlRenderer.Render(document)), "text/html; charset=utf-8", fileNameWithoutExtension + ".html", displayInline: true);
		}
		if (string.Equals(format, "pdf", StringComparison.OrdinalIgnoreCase))
		{
			return new WebReportResult(CreatePdf(document, baseUrl), "application/pdf", fileNameWithoutExtension + ".pdf", displayInline: true);
		}
		if (string.Equals(format, "xlsx", StringComparison.OrdinalIgnoreCase))
		{
			return new WebReportResult(CreateXlsx(document), XlsxContentType, fileNameWithoutExtension + ".xlsx", displayInline: false);
		}
		// Any other value, including null, ends here because string.Equals never matches it.
		throw new ArgumentException("Unsupported report format '" + format + "'.", "format");
	}

	private static byte[] CreatePdf(BuiltInWebReportDocument document, string baseUrl)
	{
		// A GUID-named folder per call keeps concurrent exports from overwriting each other's
		// report.pdf.
		string tempFolderPath = Path.Combine(Path.GetTempPath(), $"garravio-web-report-{Guid.NewGuid():N}");
		Directory.CreateDirectory(tempFolderPath);
		string destinationPdfFilePath = Path.Combine(tempFolderPath, "report.pdf");
		try
		{
			new HtmlToPdfGenerator().GeneratePdf(new HtmlToPdfGeneratorInformation
			{
				DestinationPdfFilePath = destinationPdfFilePath,
				Html = BuiltInWebReportHtmlRenderer.Render(document),
				Url = baseUrl,
				HeaderTitle = document.Title
			});
			// The bytes must be read here, before the finally block deletes the file.
			return File.ReadAllBytes(destinationPdfFilePath);
		}
		finally
		{
			// Each cleanup step has its own try, so a failed file delete still lets the folder
			// delete run. Failures are only logged, so they never replace the returned bytes or an
			// exception from generation.
			try
			{
				if (File.Exists(destinationPdfFilePath))
				{
					File.Delete(destinationPdfFilePath);
				}
			}
			catch (Exception ex)
			{
				LogCentral.Current.Warn(ex, "Temporary web-report PDF file could not be deleted.", Array.Empty<object>());
			}
			try
			{
				if (Directory.Exists(tempFolderPath))
				{
					// The delete is not recursive, so it fails and only logs if the folder still
					// holds any file.
					Directory.Delete(tempFolderPath);
				}
			}
			catch (Exception ex2)
			{
				LogCentral.Current.Warn(ex2, "Temporary web-report folder could not be deleted.", Array.Empty<object>());
			}
		}
	}

	private static byte[] CreateXlsx(BuiltInWebReportDocument document)
	{
		using Workbook workbook = new Workbook();
		int worksheetIndex = 0;
		foreach (BuiltInWebReportSection section in document.Sections)
		{
			// A new workbook already has one sheet, which the first section reuses; with no
			// sections that empty default sheet is saved as is.
			Worksheet worksheet = ((worksheetIndex == 0) ? workbook.Worksheets[0] : workbook.Worksheets.Add());
			worksheet.Name = CreateWorksheetName(section.Title, worksheetIndex + 1);
			worksheetIndex++;
			for (int i = 0; i < section.Columns.Count; i++)
			{
				// Row 0 holds the bold headers, so data row j goes to sheet row j + 1.
				worksheet.Cells[0, i].Value = section.Columns[i].Title;
				worksheet.Cells[0, i].Font.Bold = true;
			}
			for (int j = 0; j < section.Rows.Count; j++)
			{
				// The loop uses each row's own length, not the column count, so cells are written
				// exactly as the row supplies them.
				for (int k = 0; k < section.Rows[j].Count; k++)
				{
					worksheet.Cells[j + 1, k].Value = section.Rows[j][k];
					worksheet.Cells[j + 1, k].Alignment.WrapText = true;
					worksheet.Cells[j + 1, k].Alignment.Vertical = SpreadsheetVerticalAlignment.Top;
				}
			}
			// Skipped when there are no columns, because the range would end at -1.
			if (section.Columns.Count > 0)
			{
				worksheet.Columns.AutoFit(0, section.Columns.Count - 1);
			}
		}
		using MemoryStream memoryStream = new MemoryStream();
		workbook.SaveDocument(memoryStream, DocumentFormat.Xlsx);
		return memoryStream.ToArray();
	}

	/// <summary>
	/// Replaces characters Excel rejects in sheet names, and control characters, with '-', then
	/// trims spaces and dashes from both ends. For example, "Run: 3/4" becomes "Run- 3-4". An empty
	/// result falls back to "Report n", and names longer than Excel's 31-character limit are cut to
	/// 31.
	/// </summary>
	private static string CreateWorksheetName(string value, int index)
	{
		HashSet<char> invalid = new HashSet<char>(new[] { ':', '\\', '/', '?', '*', '[', ']' });
		string name = new string((from x in value ?? string.Empty
						select invalid.Contains(x) || char.IsControl(x) ? '-' : x).ToArray()).Trim(' ', '-');
		if (string.IsNullOrWhiteSpace(name))
		{
			name = $"Report {index}";
		}
		if (name.Length <= 31)
		{
			return name;
		}
		return name.Substring(0, 31);
	}
}
