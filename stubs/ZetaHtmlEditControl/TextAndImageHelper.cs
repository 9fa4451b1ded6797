// Stand-in for ZetaHtmlEditLibrary: takes the images of imported HTML into an inline image folder,
// written from the callers in this repository, handed on to HtmlAgilityPack.
using HtmlAgilityPack;
using ZetaHtmlEditControl.Code.Html;

namespace ZetaHtmlEditLibrary;

public static class TextAndImageHelper
{
    /// <summary>
    /// Copies every image that the HTML takes from a local file or a data URL into
    /// <paramref name="imagesFolderPath"/> under a new name and points the image there: through the
    /// image folder placeholder, or else by its file URL. Web images stay as they are.
    /// </summary>
    public static string GetDocumentText(string html, string imagesFolderPath, bool useImagesFolderPathPlaceHolder, ImageExpandMode expandMode)
    {
        if (string.IsNullOrEmpty(html)) return html;

        var document = new HtmlDocument();
        document.LoadHtml(html);
        foreach (var image in document.DocumentNode.Descendants("img"))
        {
            var fileName = storeImage(HtmlEntity.DeEntitize(image.GetAttributeValue("src", string.Empty)), imagesFolderPath);
            if (fileName != null)
            {
                image.SetAttributeValue("src", useImagesFolderPathPlaceHolder
                    ? HtmlImageHelper.ImagesFolderPathPlaceHolder + "/" + fileName
                    : new Uri(Path.Combine(imagesFolderPath, fileName)).AbsoluteUri);
            }
            if (expandMode == ImageExpandMode.FitWidthIfLargerThanDocument)
            {
                image.SetAttributeValue("style", (image.GetAttributeValue("style", string.Empty).TrimEnd(';', ' ') + ";max-width:100%").TrimStart(';'));
            }
        }
        return document.DocumentNode.OuterHtml;
    }

    // Returns the new file name in the folder, or null when the source is no local image.
    private static string storeImage(string source, string imagesFolderPath)
    {
        byte[] content;
        string extension;
        if (source.StartsWith("data:image/", StringComparison.OrdinalIgnoreCase) && source.Contains(";base64,"))
        {
            var comma = source.IndexOf(',');
            extension = "." + source.Substring(11, source.IndexOf(';') - 11).Replace("jpeg", "jpg").Replace("svg+xml", "svg");
            content = Convert.FromBase64String(source.Substring(comma + 1));
        }
        else
        {
            var filePath = Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.IsFile ? uri.LocalPath : source;
            if (source.Length == 0 || uri is { IsFile: false } || !Path.IsPathRooted(filePath) || !File.Exists(filePath)) return null;
            extension = Path.GetExtension(filePath);
            content = File.ReadAllBytes(filePath);
        }
        Directory.CreateDirectory(imagesFolderPath);
        var fileName = Guid.NewGuid().ToString("N") + extension;
        File.WriteAllBytes(Path.Combine(imagesFolderPath, fileName), content);
        return fileName;
    }
}
