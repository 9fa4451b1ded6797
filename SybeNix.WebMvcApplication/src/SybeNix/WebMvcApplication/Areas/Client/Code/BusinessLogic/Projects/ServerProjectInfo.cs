namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects
{
    /// <summary>
    /// What the server knows of one project folder without keeping the project open.
    /// </summary>
    public sealed class ServerProjectInfo
    {
        public string ProjectUniqueID { get; init; }

        public string BaseFolderPath { get; init; }

        public string ConnectionString { get; init; }

        public string HtmlInlineImagesBaseFolderPath { get; init; }

        public string GetHtmlInlineImagesBaseFolderPath() => HtmlInlineImagesBaseFolderPath;
    }
}
