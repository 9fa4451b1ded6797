/*
 * Builds one self-contained HTML page as a single string, with embedded CSS including print rules.
 * The page holds the title and context line, a summary definition list, one table per section and
 * a "generated" footer. Every text value goes through Encode, so report data cannot inject markup.
 * The same output is returned for HTML export and passed to the PDF converter.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports.Web;

internal static class BuiltInWebReportHtmlRenderer
{
	public static string Render(BuiltInWebReportDocument document)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("<!doctype html><html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width,initial-scale=1\">\r\n<style>\r\nbody{font:14px/1.45 system-ui,-apple-system,\"Segoe UI\",sans-serif;color:#202428;margin:32px}h1{font-size:24px;margin:0 0 4px}h2{font-size:18px;margin:28px 0 10px}.context{color:#5c6670;margin-bottom:20px}.meta{display:grid;grid-template-columns:max-content 1fr;gap:4px 18px;margin:0 0 22px}.meta dt{font-weight:600}.meta dd{margin:0}table{border-collapse:collapse;width:100%;font-size:12px}th,td{border:1px solid #c9ced3;padding:6px 8px;text-align:left;vertical-align:top;overflow-wrap:anywhere}th{background:#edf0f2;font-weight:650}tbody tr:nth-child(even){background:#f8f9fa}.generated{color:#6c757d;font-size:11px;margin-top:24px}@media print{body{margin:12mm}h2{break-after:avoid}tr{break-inside:avoid}}\r\n</style></head><body>");
		stringBuilder.Append("<h1>").Append(Encode(document.Title)).Append("</h1><div class=\"context\">")
			.Append(Encode(document.ContextTitle))
			.Append("</div>");
		// Summary must not be null; when it is empty, the whole definition list is left out.
		if (document.Summary.Count > 0)
		{
			stringBuilder.Append("<dl class=\"meta\">");
			foreach (KeyValuePair<string, string> item in document.Summary)
			{
				stringBuilder.Append("<dt>").Append(Encode(item.Key)).Append("</dt><dd>")
					.Append(Encode(item.Value))
					.Append("</dd>");
			}
			stringBuilder.Append("</dl>");
		}
		foreach (BuiltInWebReportSection section in document.Sections)
		{
			// Each section becomes a heading plus a table whose header cells come from the column
			// titles.
			stringBuilder.Append("<section><h2>").Append(Encode(section.Title)).Append("</h2><table><thead><tr>");
			foreach (BuiltInWebReportColumn column in section.Columns)
			{
				stringBuilder.Append("<th>").Append(Encode(column.Title)).Append("</th>");
			}
			stringBuilder.Append("</tr></thead><tbody>");
			foreach (IReadOnlyList<string> row in section.Rows)
			{
				stringBuilder.Append("<tr>");
				// Cells are written in row order, with no check against the number of header
				// columns.
				foreach (string cell in row)
				{
					stringBuilder.Append("<td>").Append(Encode(cell)).Append("</td>");
				}
				stringBuilder.Append("</tr>");
			}
			stringBuilder.Append("</tbody></table></section>");
		}
		// DateTime.Now with "g" gives the server's local short date and time, formatted in the
		// current culture.
		stringBuilder.Append("<div class=\"generated\">").Append(Encode(BuiltInWebReportText.Generated)).Append(": ")
			.Append(Encode(DateTime.Now.ToString("g")))
			.Append("</div></body></html>");
		return stringBuilder.ToString();
	}

	private static string Encode(string value)
	{
		// Null becomes an empty string, so a missing value renders as an empty cell rather than
		// failing.
		return WebUtility.HtmlEncode(value ?? string.Empty);
	}
}
