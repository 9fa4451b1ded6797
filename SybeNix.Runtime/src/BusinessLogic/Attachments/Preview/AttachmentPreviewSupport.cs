/*
 * Sorts a file name or bare extension into a preview kind by reducing it to a lower-cased
 * extension and looking that up in fixed extension sets. GetPreviewKind checks image, pdf and
 * video first, then merges the text, ZIP, Word and spreadsheet sets into one "html" kind.
 * CanPreview and IsServerGeneratedPreview reuse these same lookups. Each public check normalizes
 * its input first, so "Report.PDF" and ".pdf" are treated alike.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SybeNix.Runtime.Code.BusinessLogic.Attachments.Preview;
using Path = System.IO.Path;

public static class AttachmentPreviewSupport
{
	private static readonly HashSet<string> ImageExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
	{
		".png",
		".jpg",
		".jpeg",
		".jpe",
		".gif",
		".webp",
		".svg",
		".bmp",
		".ico",
	};

	private static readonly HashSet<string> PdfExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
	{
		".pdf",
	};

	/// <summary>
	/// ".ogg" sits only in this set, so any .ogg file is reported as video.
	/// </summary>
	private static readonly HashSet<string> VideoExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
	{
		".mp4",
		".webm",
		".ogg",
		".mov",
	};

	private static readonly HashSet<string> TextExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
	{
		".txt",
		".log",
		".md",
		".html",
		".htm",
		".xml",
		".json",
		".yml",
		".yaml",
		".ini",
		".config",
		".cs",
		".css",
		".js",
		".ts",
		".sql",
		".ps1",
		".bat",
		".cmd",
		".sh",
	};

	private static readonly HashSet<string> ZipExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
	{
		".zip",
		".jar",
		".war",
	};

	private static readonly HashSet<string> WordExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
	{
		".doc",
		".docx",
		".docm",
		".dot",
		".dotx",
		".dotm",
		".rtf",
		".odt",
	};

	private static readonly HashSet<string> SpreadsheetExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
	{
		".xls",
		".xlsx",
		".xlsm",
		".xlsb",
		".xlt",
		".xltx",
		".xltm",
		".csv",
		".tsv",
		".ods",
	};

	/// <summary>
	/// Maps a name or extension to image, pdf, video or html (text, ZIP, Word or spreadsheet
	/// rendered on the server); null means no preview.
	/// </summary>
	public static string GetPreviewKind(string fileNameOrExtension)
	{
		// Example: "Report.XLSX " is trimmed, gives ".XLSX" from Path.GetExtension, is lowered to
		// ".xlsx", is found in the spreadsheet set and so returns "html".
		var extension = NormalizeExtension(fileNameOrExtension);
		// Null, blank or extensionless input normalizes to an empty string and gets the same null
		// result as an unknown extension.
		if (string.IsNullOrWhiteSpace(extension))
		{
			return null;
		}
		if (ImageExtensions.Contains(extension))
		{
			return "image";
		}
		if (PdfExtensions.Contains(extension))
		{
			return "pdf";
		}
		if (VideoExtensions.Contains(extension))
		{
			return "video";
		}
		// IsServerGeneratedPreview repeats this four-way test, so a new server-rendered group has
		// to be added in both places to keep them in agreement.
		if (IsTextPreview(extension) || IsZipPreview(extension) || IsWordPreview(extension) || IsSpreadsheetPreview(extension))
		{
			return "html";
		}
		return null;
	}

	public static bool CanPreview(string fileNameOrExtension)
	{
		return GetPreviewKind(fileNameOrExtension) != null;
	}

	public static bool IsTextPreview(string fileNameOrExtension)
	{
		return TextExtensions.Contains(NormalizeExtension(fileNameOrExtension));
	}

	public static bool IsZipPreview(string fileNameOrExtension)
	{
		return ZipExtensions.Contains(NormalizeExtension(fileNameOrExtension));
	}

	public static bool IsWordPreview(string fileNameOrExtension)
	{
		return WordExtensions.Contains(NormalizeExtension(fileNameOrExtension));
	}

	public static bool IsSpreadsheetPreview(string fileNameOrExtension)
	{
		return SpreadsheetExtensions.Contains(NormalizeExtension(fileNameOrExtension));
	}

	public static bool IsServerGeneratedPreview(string fileNameOrExtension)
	{
		string extension = NormalizeExtension(fileNameOrExtension);
		// Each Is… helper normalizes again, which changes nothing here because an already
		// lower-cased dot-prefixed value comes back as it is.
		return IsTextPreview(extension) || IsZipPreview(extension) || IsWordPreview(extension) || IsSpreadsheetPreview(extension);
	}

	public static string NormalizeExtension(string fileNameOrExtension)
	{
		// Handling null here comes before Trim, which would throw on a null string.
		if (string.IsNullOrWhiteSpace(fileNameOrExtension))
		{
			return string.Empty;
		}
		var value = fileNameOrExtension.Trim();
		// A value starting with a dot and holding no directory separator is taken as an extension,
		// so ".pdf" stays ".pdf" while "a/b.pdf" gives ".pdf" too.
		var extension = value.StartsWith(".", StringComparison.Ordinal) && !value.Contains(Path.DirectorySeparatorChar)
			? value
			: Path.GetExtension(value);
		// Lower-cased and never null, so the lookups always get a comparable string; no extension
		// gives an empty string and no preview.
		return extension?.Trim().ToLowerInvariant() ?? string.Empty;
	}
}
