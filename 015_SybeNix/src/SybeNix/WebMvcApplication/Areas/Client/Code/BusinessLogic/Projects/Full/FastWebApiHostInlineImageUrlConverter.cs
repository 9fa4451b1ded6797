using System;
using System.IO;
using System.Text.RegularExpressions;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.Helper;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full
{
    /// <summary>
    /// Points inline images of the HTML texts at the signed image route of the Client area. A
    /// folder maps to ".../GetInlineImageForWinClient/{project}/{folder}"; the images below it get
    /// their expiry and signature inserted by FinalizeInlineImageUrls once the HTML is rendered.
    /// </summary>
    public sealed class FastWebApiHostInlineImageUrlConverter(FastWebApiHost host) : IInlineImageUrlConverter
    {
        private const string RoutePath = "Client/WindowsClientInlineImage/GetInlineImageForWinClient/";

        private static readonly Regex UnsignedImageUrl = new(
            Regex.Escape(RoutePath) + @"(?<project>[^/""'\s]+)/(?<folder>[^/""'\s]+)/(?<image>[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12})",
            RegexOptions.Compiled);

        private static readonly Regex FolderUrl = new(
            Regex.Escape(RoutePath) + @"(?<project>[^/""'\s]+)/(?<folder>[^/""'\s]+)", RegexOptions.Compiled);

        /// <summary>
        /// The absolute base URL of this server, ending with "/".
        /// </summary>
        public string ServerBaseUrl { get; set; }

        public string MapImageFolderPathFromPseudoUrlToRealUrl(string folderPath)
        {
            var project = host.CurrentProject;
            if (project == null || string.IsNullOrEmpty(folderPath))
                return null;
            string baseUrl = (ServerBaseUrl ?? "/").TrimEnd('/') + "/";
            return $"{baseUrl}{RoutePath}{project.UniqueIDAsString}/{Uri.EscapeDataString(new DirectoryInfo(folderPath).Name)}";
        }

        public string MapImageFolderPathFromRealUrlToPseudoUrl(string realUrl)
        {
            var project = host.CurrentProject;
            Match match = string.IsNullOrEmpty(realUrl) ? Match.Empty : FolderUrl.Match(realUrl);
            if (project == null || !match.Success)
                return realUrl;
            return Path.Combine(project.HtmlEditorInlineImagesBaseFolderPath.FullName, Uri.UnescapeDataString(match.Groups["folder"].Value));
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
