// Stand-in: RalvenorHtmlEditControl.Code.Html is the same HTML-edit control code under another name; its helpers hand on
// to ZetaHtmlEditControl.Code.Html. Its ImageExpandMode is the same type: a project that names it through this
// namespace gets it by a global using alias (ImageExpandMode = ZetaHtmlEditControl.Code.Html.ImageExpandMode).
namespace RalvenorHtmlEditControl.Code.Html;

public static class HtmlImageHelper
{
    public const string ImagesFolderPathPlaceHolder = ZetaHtmlEditControl.Code.Html.HtmlImageHelper.ImagesFolderPathPlaceHolder;
}

public static class HtmlConversionHelper
{
    public static string[] GetContainedImageFileNames(string html) => ZetaHtmlEditControl.Code.Html.HtmlConversionHelper.GetContainedImageFileNames(html);

    public static string IntelliGetMimeType(string filePath, bool fallBackToBinary) =>
        ZetaHtmlEditControl.Code.Html.HtmlConversionHelper.IntelliGetMimeType(filePath, fallBackToBinary);
}
