// Stand-in for the HTML-edit control code: the image folder placeholder of stored HTML, written from the callers in this repository.
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace ZetaHtmlEditControl.Code.Html;

public static class HtmlImageHelper
{
    /// <summary>
    /// Stored HTML refers to its images as "placeholder/file name"; the placeholder stands for the
    /// object's inline image folder.
    /// </summary>
    public const string ImagesFolderPathPlaceHolder = "http://pseudo-image-folder-path";

    // One image reference: the placeholder, "/" and the file name.
    internal static readonly Regex ImageReference =
        new(Regex.Escape(ImagesFolderPathPlaceHolder) + "/([^\\s'\"<>\\)]+)", RegexOptions.IgnoreCase);

    public static string ExpandImageFolderPathPlaceHolder(string html, string imagesFolderPath) =>
        ExpandImageFolderPathPlaceHolder(html, imagesFolderPath, ImageExpandMode.Expand);

    /// <summary>
    /// Replaces the placeholder with <paramref name="imagesFolderPath"/>: a URL is taken as it is, a
    /// folder path becomes its file URL.
    /// </summary>
    public static string ExpandImageFolderPathPlaceHolder(string html, string imagesFolderPath, ImageExpandMode expandMode)
    {
        if (string.IsNullOrEmpty(html) || expandMode <= ImageExpandMode.Never) return html;

        if (expandMode == ImageExpandMode.Strip_all_Images)
        {
            var document = new HtmlDocument();
            document.LoadHtml(html);
            foreach (var image in document.DocumentNode.Descendants("img").ToList()) image.Remove();
            return document.DocumentNode.OuterHtml;
        }

        if (string.IsNullOrEmpty(imagesFolderPath)) return html;

        if (expandMode == ImageExpandMode.ToEmbeddedSource)
        {
            return ImageReference.Replace(html, match =>
            {
                var filePath = Path.Combine(imagesFolderPath, Uri.UnescapeDataString(match.Groups[1].Value));
                return File.Exists(filePath)
                    ? $"data:{HtmlConversionHelper.IntelliGetMimeType(filePath, true)};base64,{Convert.ToBase64String(File.ReadAllBytes(filePath))}"
                    : match.Value;
            });
        }

        var folderUrl = imagesFolderPath.Contains("://")
            ? imagesFolderPath.TrimEnd('/')
            : new Uri(Path.GetFullPath(imagesFolderPath)).AbsoluteUri.TrimEnd('/');
        return ImageReference.Replace(html, match => folderUrl + "/" + match.Groups[1].Value);
    }
}
