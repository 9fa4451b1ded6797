/*
 * Maps file extensions to MIME types through a fixed table, case-insensitively, and falls back to
 * application/octet-stream for anything the table lacks.
 */
namespace BugTrackerApi.Internals;

internal static class MimeHelper
{
	private static readonly Dictionary<string, string> Types = new(StringComparer.OrdinalIgnoreCase)
	{
		[".txt"] = "text/plain", [".log"] = "text/plain", [".csv"] = "text/csv", [".htm"] = "text/html", [".html"] = "text/html",
		[".xml"] = "application/xml", [".json"] = "application/json", [".pdf"] = "application/pdf", [".zip"] = "application/zip",
		[".png"] = "image/png", [".jpg"] = "image/jpeg", [".jpeg"] = "image/jpeg", [".gif"] = "image/gif", [".bmp"] = "image/bmp",
	};

	/// <summary>
	/// The extension may come with or without its dot; unknown ones map to application/octet-stream.
	/// </summary>
	public static string MapFileExtensionToMimeType(string extension)
	{
		// Checked first, so an empty or null extension never reaches the lookup as a bare ".".
		if (string.IsNullOrEmpty(extension)) return "application/octet-stream";
		// A missing dot is added before lookup, so "PNG", ".png" and ".PNG" all give image/png.
		return Types.TryGetValue(extension.StartsWith(".") ? extension : "." + extension, out var type) ? type : "application/octet-stream";
	}
}
