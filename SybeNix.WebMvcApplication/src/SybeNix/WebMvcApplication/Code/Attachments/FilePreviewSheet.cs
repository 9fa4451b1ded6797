/*
 * Holds one named sheet of a file preview as rows of string cells.
 */
namespace SybeNix.WebMvcApplication.Code.Attachments
{
	public sealed record FilePreviewSheet(string Name, string[][] Rows);
}
