using System;
using System.IO;
using System.Text.RegularExpressions;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Attachment;
using SybeNix.WebMvcApplication.Code.Helper;
using ZetaHtmlEditControl.Code.Html;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full
{
    /// <summary>
    /// Points inline images of the HTML texts at an image route: for a request of a signed-in project session, the
    /// folder is registered for the session and maps to "/project/Attachment/GetInlineImage?id={id}"; for other requests
    /// (the Windows client's) it maps to ".../GetInlineImageForWinClient/{project}/{folder}", whose images get their
    /// expiry and signature inserted by FinalizeInlineImageUrls once the HTML is rendered. Without a request the folder
    /// path itself is taken.
    /// </summary>
    public sealed class FastWebApiHostInlineImageUrlConverter(FastWebApiHost host) : IInlineImageUrlConverter
    {
        private const string RoutePath = "Client/WindowsClientInlineImage/GetInlineImageForWinClient/";

        private static readonly Regex UnsignedImageUrl = new(
            Regex.Escape(RoutePath) + @"(?<project>[^/""'\s]+)/(?<folder>[^/""'\s]+)/(?<image>[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12})",
            RegexOptions.Compiled);

        private static readonly Regex FolderUrl = new(
            Regex.Escape(RoutePath) + @"(?<project>[^/""'\s]+)/(?<folder>[^/""'\s]+)", RegexOptions.Compiled);

        private static readonly Regex SessionFolderUrl = new(@"/project/Attachment/GetInlineImage\?id=(?<id>[^/&""'\s]+)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        // The folder of an image source: "folder" in src="folder/file".
        private static readonly Regex ImageSourceFolder = new(@"(?<=\bsrc\s*=\s*[""']?)(?<folder>[^""'\s>]+)/(?=[^/""'\s>]+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private readonly AsyncLocal<string> _requestServerBaseUrl = new();
        private string _serverBaseUrl;

        /// <summary>
        /// The absolute base URL of this server, ending with "/". A value set in a request holds for that request's
        /// flow, so parallel requests under different base addresses don't see each other's; elsewhere the last set
        /// value is read.
        /// </summary>
        public string ServerBaseUrl
        {
            get => _requestServerBaseUrl.Value ?? _serverBaseUrl;
            set => _serverBaseUrl = _requestServerBaseUrl.Value = value;
        }

        public string MapImageFolderPathFromPseudoUrlToRealUrl(string folderPath)
        {
            var project = host.CurrentProject;
            if (project == null || string.IsNullOrEmpty(folderPath))
                return null;
            var context = MvcHelper.GetHttpContextAccessor()?.HttpContext;
            if (context == null)
                return folderPath;
            if (context.GetProjectAndUserInfo() != null)
                return $"{context.Request.Scheme}://{context.Request.Host}{context.Request.PathBase}/project/Attachment/GetInlineImage?id="
                    + new InlineImageFolderSessionHelper(context).PutToInlineImageFolderSession(folderPath);
            string baseUrl = (ServerBaseUrl ?? "/").TrimEnd('/') + "/";
            return $"{baseUrl}{RoutePath}{project.UniqueIDAsString}/{Uri.EscapeDataString(new DirectoryInfo(folderPath).Name)}";
        }

        public string MapImageFolderPathFromRealUrlToPseudoUrl(string realUrl)
        {
            var context = MvcHelper.GetHttpContextAccessor()?.HttpContext;
            Match session = string.IsNullOrEmpty(realUrl) || context?.GetProjectAndUserInfo() == null ? Match.Empty : SessionFolderUrl.Match(realUrl);
            if (session.Success)
                return new InlineImageFolderSessionHelper(context).GetAllInfosFromSession().FirstOrDefault(info => info.Guid == session.Groups["id"].Value)?.FolderPath ?? realUrl;
            var project = host.CurrentProject;
            Match match = string.IsNullOrEmpty(realUrl) ? Match.Empty : FolderUrl.Match(realUrl);
            if (project == null || !match.Success)
                return realUrl;
            return Path.Combine(project.HtmlEditorInlineImagesBaseFolderPath.FullName, Uri.UnescapeDataString(match.Groups["folder"].Value));
        }

        /// <summary>
        /// Maps the image links of <paramref name="item"/>'s inline image folder in posted HTML back to the placeholder
        /// that stored texts hold, so that the stored text doesn't depend on the session it was edited in; images of
        /// the folder embedded as data URLs (ImageExpandMode.ToEmbeddedSource) are mapped back to their files too.
        /// </summary>
        public static string MapImageUrlsToPlaceHolder(DBObjectBase item, string html)
        {
            IInlineImageUrlConverter converter = item.Project.Context.Host.InlineImageUrlConverter;
            if (converter == null || string.IsNullOrEmpty(html))
                return html;
            string folder = item.HtmlEditorInlineImagesFolderPath.FullName;
            if (html.Contains("data:", StringComparison.OrdinalIgnoreCase) && Directory.Exists(folder))
                foreach (string file in Directory.GetFiles(folder))
                    html = html.Replace($"data:{HtmlConversionHelper.IntelliGetMimeType(file, true)};base64,{Convert.ToBase64String(File.ReadAllBytes(file))}",
                        HtmlImageHelper.ImagesFolderPathPlaceHolder + "/" + Path.GetFileName(file));
            return ImageSourceFolder.Replace(html, match => converter.MapImageFolderPathFromRealUrlToPseudoUrl(match.Groups["folder"].Value) == folder
                ? HtmlImageHelper.ImagesFolderPathPlaceHolder + "/" : match.Value);
        }

        /// <summary>
        /// Inserts expiry and signature into every unsigned image link; without an API key the
        /// links stay unsigned, and the image route refuses them.
        /// </summary>
        public string FinalizeInlineImageUrls(string html)
        {
            if (string.IsNullOrEmpty(html))
                return html;
            string apiKey = ApiKeyHelper.ApiKey;
            return UnsignedImageUrl.Replace(html, match =>
            {
                string project = match.Groups["project"].Value;
                string folder = Uri.UnescapeDataString(match.Groups["folder"].Value);
                string image = match.Groups["image"].Value;
                if (!InlineImageAccessToken.TryCreate(apiKey, project, folder, image, out long expires, out string signature))
                    return match.Value;
                return $"{RoutePath}{project}/{match.Groups["folder"].Value}/{expires}/{signature}/{image}";
            });
        }
    }
}
