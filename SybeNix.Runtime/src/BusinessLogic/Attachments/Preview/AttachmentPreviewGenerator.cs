/*
 * Builds preview output for attachments. Plain text and ZIP archives become HTML strings, which
 * WrapHtml turns into a page with the encoded display name as title and heading. Word documents
 * are exported to PDF through RichEditDocumentServer, and spreadsheets to an HTML file through
 * Workbook. These two write to the destination file and create its folder first. Every public
 * method throws FileNotFoundException when the source is null or does not exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using DevExpress.Spreadsheet;
using DevExpress.XtraRichEdit;
using DevExpress.XtraSpreadsheet.Export;
using DevExpress.XtraSpreadsheet.Export.Html;

namespace SybeNix.Runtime.Code.BusinessLogic.Attachments.Preview;

public static class AttachmentPreviewGenerator
{
	/// <summary>
	/// This is 1 MiB; only that many bytes are decoded for the text preview.
	/// </summary>
	private const int MaxTextPreviewBytes = 1048576;
	private const int MaxZipEntries = 500;

	public static string CreateTextPreviewHtml(FileInfo sourceFile, string displayName)
	{
		if (sourceFile == null || !sourceFile.Exists)
		{
			throw new FileNotFoundException("The source file does not exist.", sourceFile?.FullName);
		}
		// The whole file is read into memory even though at most MaxTextPreviewBytes are shown.
		byte[] bytes = File.ReadAllBytes(sourceFile.FullName);
		bool truncated = bytes.Length > MaxTextPreviewBytes;
		byte[] previewBytes = bytes.Take(MaxTextPreviewBytes).ToArray();
		// The bytes are decoded as UTF-8, so a multibyte character cut at the limit becomes a
		// replacement character.
		string text = Encoding.UTF8.GetString(previewBytes);
		// HTML-encoding the text makes any markup in the file show as text rather than be
		// rendered.
		string bodyHtml = "<pre>" + WebUtility.HtmlEncode(text) + "</pre>";
		if (truncated)
		{
			bodyHtml += "<p class=\"zt-preview-note\">Die Vorschau wurde gekürzt.</p>";
		}
		return WrapHtml(displayName, bodyHtml);
	}

	public static string CreateZipPreviewHtml(FileInfo sourceFile, string displayName)
	{
		if (sourceFile == null || !sourceFile.Exists)
		{
			throw new FileNotFoundException("The source file does not exist.", sourceFile?.FullName);
		}
		var sb = new StringBuilder();
		sb.AppendLine("<table>");
		sb.AppendLine("<thead><tr><th>Dateiname</th><th>Größe</th><th>Geändert</th></tr></thead>");
		sb.AppendLine("<tbody>");
		using (ZipArchive archive = ZipFile.OpenRead(sourceFile.FullName))
		{
			// Keeping one entry more than the limit lets the count reveal truncation. Example: 800
			// entries give 501 kept, truncated is true, and 500 rows are written.
			List<ZipArchiveEntry> entries = archive.Entries
				.OrderBy(x => x.FullName, StringComparer.OrdinalIgnoreCase)
				.Take(MaxZipEntries + 1)
				.ToList();
			bool truncated = entries.Count > MaxZipEntries;
			foreach (ZipArchiveEntry entry in entries.Take(MaxZipEntries))
			{
				sb.Append("<tr><td>");
				sb.Append(WebUtility.HtmlEncode(entry.FullName));
				sb.Append("</td><td>");
				// N0 uses the current culture with group separators and no decimals, so 1234567
				// becomes 1,234,567 in en-US.
				sb.Append(entry.Length.ToString("N0"));
				sb.Append("</td><td>");
				// "g" is the current culture's short date and time, taken from the entry's local
				// time.
				sb.Append(WebUtility.HtmlEncode(entry.LastWriteTime.LocalDateTime.ToString("g")));
				sb.AppendLine("</td></tr>");
			}
			sb.AppendLine("</tbody></table>");
			if (truncated)
			{
				sb.AppendLine("<p class=\"zt-preview-note\">Die ZIP-Vorschau zeigt nur die ersten Einträge.</p>");
			}
			// The string is built before the return leaves the using block, which closes the
			// archive.
			return WrapHtml(displayName, sb.ToString());
		}
	}

	public static void GenerateWordPdf(FileInfo sourceFile, FileInfo destinationFile)
	{
		if (sourceFile == null || !sourceFile.Exists)
		{
			throw new FileNotFoundException("The source file does not exist.", sourceFile?.FullName);
		}
		destinationFile.Directory?.Create();
		using (var richEditDocumentServer = new RichEditDocumentServer())
		{
			richEditDocumentServer.LoadDocument(sourceFile.FullName);
			richEditDocumentServer.ExportToPdf(destinationFile.FullName);
		}
	}

	public static void GenerateSpreadsheetHtml(FileInfo sourceFile, FileInfo destinationFile)
	{
		if (sourceFile == null || !sourceFile.Exists)
		{
			throw new FileNotFoundException("The source file does not exist.", sourceFile?.FullName);
		}
		// Registering the code-pages provider makes legacy code pages available to Encoding; it
		// runs on every call.
		Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		destinationFile.Directory?.Create();
		using (var workbook = new Workbook())
		{
			workbook.LoadDocument(sourceFile.FullName);
			// Images are embedded and CSS is written as inline styles, so the exported page needs
			// few external files.
			workbook.ExportToHtml(destinationFile.FullName, new HtmlDocumentExporterOptions
			{
				CssPropertiesExportType = CssPropertiesExportType.Style,
				EmbedImages = true,
				Encoding = Encoding.UTF8,
				ExportGridlines = true,
				ExportImages = true,
				ExportRootTag = ExportRootTag.Html,
				UriExportType = UriExportType.Relative,
			});
		}
	}

	private static string WrapHtml(string displayName, string bodyHtml)
	{
		// Doubled braces are literal CSS braces. Only the encoded displayName and bodyHtml are
		// inserted, and bodyHtml is inserted as-is, so callers pass already-safe HTML.
		return $@"<!doctype html>
<html lang=""de"">
<head>
<meta charset=""utf-8"">
<title>{WebUtility.HtmlEncode(displayName)}</title>
<style>
:root {{ color-scheme: light dark; }}
body {{ margin: 0; padding: 1rem; font: 14px/1.45 system-ui, -apple-system, BlinkMacSystemFont, ""Segoe UI"", sans-serif; color: #222; background: #fff; }}
h1 {{ margin: 0 0 1rem; font-size: 1rem; font-weight: 600; }}
pre {{ margin: 0; white-space: pre-wrap; word-break: break-word; }}
table {{ width: 100%; border-collapse: collapse; }}
th, td {{ padding: .45rem .6rem; border-bottom: 1px solid #ddd; text-align: left; vertical-align: top; }}
th {{ font-weight: 600; background: rgba(0,0,0,.04); }}
.zt-preview-note {{ margin: 1rem 0 0; color: #777; }}
@media (prefers-color-scheme: dark) {{
	body {{ color: #ddd; background: #1f1f1f; }}
	th, td {{ border-bottom-color: #444; }}
	th {{ background: rgba(255,255,255,.06); }}
	.zt-preview-note {{ color: #aaa; }}
}}
</style>
</head>
<body>
<h1>{WebUtility.HtmlEncode(displayName)}</h1>
{bodyHtml}
</body>
</html>";
	}
}
