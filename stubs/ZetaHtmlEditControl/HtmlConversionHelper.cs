// Stand-in for the HTML-edit control code: image references and MIME types, written from the callers in this repository.
namespace ZetaHtmlEditControl.Code.Html;

public static class HtmlConversionHelper
{
    /// <summary>
    /// The file names of all images that the HTML (or Markdown) refers to through the image folder
    /// placeholder, in order of appearance and as they are written there.
    /// </summary>
    public static string[] GetContainedImageFileNames(this string html) =>
        string.IsNullOrEmpty(html)
            ? []
            : HtmlImageHelper.ImageReference.Matches(html).Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value).ToArray();

    /// <summary>
    /// Points every placeholder image reference whose file name is a key of
    /// <paramref name="fileNameReplacements"/> to the file name it maps to.
    /// </summary>
    public static string RenameContainedImageFileNames(string html, IDictionary<string, string> fileNameReplacements) =>
        string.IsNullOrEmpty(html)
            ? html
            : HtmlImageHelper.ImageReference.Replace(html, match =>
                fileNameReplacements.TryGetValue(match.Groups[1].Value, out var newName)
                    ? HtmlImageHelper.ImagesFolderPathPlaceHolder + "/" + newName
                    : match.Value);

    /// <summary>
    /// The MIME type that the file's extension stands for; an unknown extension gives
    /// "application/octet-stream", or null when <paramref name="fallBackToBinary"/> is false.
    /// </summary>
    public static string IntelliGetMimeType(string filePath, bool fallBackToBinary) =>
        MimeTypes.TryGetMimeType(filePath, out var mimeType) ? mimeType : fallBackToBinary ? MimeTypes.FallbackMimeType : null;
}
