// Stand-in for the MimeMapping package: the content type of a file by its extension, from ASP.NET
// Core's table; unknown extensions are "application/octet-stream".
using Microsoft.AspNetCore.StaticFiles;

namespace MimeMapping
{
	public static class MimeUtility
	{
		private static readonly FileExtensionContentTypeProvider Types = new();

		public static string GetMimeMapping(string file) =>
			Types.TryGetContentType(file, out string? contentType) ? contentType : "application/octet-stream";
	}
}
