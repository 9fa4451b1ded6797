/*
 * Serves local files and resized images over HTTP by adding a few URL prefixes to BaseWebServer's
 * request handling, and passes unmatched requests back to the base class. TryProcessRequestAsync
 * picks a route from the request path. Image routes go through CheckSendImageAsync, which scales a
 * copy into a temporary file and then reuses CheckSendFilePathAsync to write status, headers and
 * body. Folder routes rely on state shared through _folders:
 * MapImageFolderPathFromPseudoUrlToRealUrl registers a local folder under a generated URL, and
 * resolveFolderUri later maps request paths under that URL back to files, both under ThisLock.
 * Resolved paths are confined to their root folder, and a null path ends in a 404.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.Helper;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Imaging;
using SybeNix.Main.AppHost;


namespace SybeNix.Main.HttpWebServer
{
    public sealed class GeneralPurposeWebServer : BaseWebServer, IInlineImageUrlConverter
    {
        /// <summary>
        /// Marker looked for inside the User-Agent header. Only requests whose agent string
        /// contains it have their text passed through PreviewHelper.RemoveInlineEditingElements in
        /// checkCleanupText.
        /// </summary>
        private const string FixUserAgentUnique = "72c76c67-7cba-45dd-9039-951c949519e2";


        /// <summary>
        /// Answers with a copy of the image scaled to fit within maxWidth by maxHeight. The image
        /// is loaded, scaled, written to a temporary file with the source's extension, and that
        /// file is served through CheckSendFilePathAsync. The nested usings keep the temporary file
        /// alive until the response is written. Loading or scaling errors are logged and answered
        /// with a 404 that carries the exception message.
        /// </summary>
        private static async Task CheckSendImageAsync(HttpContext context, string filePath,
            int maxWidth, int maxHeight)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                await Send404Async(context, filePath);
                return;
            }

            if (filePath.StartsWith("file://"))
            {
                filePath = PathHelper.ConvertFileUrlToFilePath(filePath);
            }

            // May return null when no match is found, which File.Exists rejects, leading to the
            // 404 branch.
            filePath = locateImage(filePath);
            if (File.Exists(filePath))
            {
                try
                {
                    // A non-positive bound lifts the limit on that axis in practice. With width
                    // 300 and height 0, the height cap becomes 10000, so only the width constrains
                    // the scale.
                    if (maxWidth <= 0) maxWidth = 10000;
                    if (maxHeight <= 0) maxHeight = 10000;

                    // The temporary file keeps the source extension so the content type chosen in
                    // CheckSendFilePathAsync follows the source format.
                    string fileExtension = intelligentGetImageFileExtension(filePath);

                    using (Image image = ImageHelper.LoadImage(filePath))
                    {
                        using (Image scaledImage = ImageScaler.ReduceSizeProportionally(image, maxWidth, maxHeight))
                        {
                            using (ZetaTemporaryFileCreator tfc = new ZetaTemporaryFileCreator(fileExtension))
                            {
                                ImageHelper.SaveImage(scaledImage, tfc.FilePath);
                                
                                await CheckSendFilePathAsync(context, tfc.FilePath, false, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogCentral.Current.LogInfo("Error sending image '" + filePath + "'.", ex);
                    await Send404Async(context, filePath, ex.Message);
                }
            }
            else
            {
                await Send404Async(context, filePath);
            }
        }

        /// <summary>
        /// Returns the full path if the file exists. Otherwise it searches recursively for a file
        /// of the same name, first below its own directory and then below the parent directory, and
        /// returns the first hit or null. For example, a missing C:\img\a.png may resolve to
        /// C:\img\old\a.png.
        /// </summary>
        private static string locateImage(string filePath)
        {
            FileInfo fi = new FileInfo(filePath);
            if (fi.Exists)
            {
                return fi.FullName;
            }
            else
            {
                FileInfo fileInfo = fi.Directory?.GetFiles(fi.Name, SearchOption.AllDirectories).FirstOrDefault();
                if (fileInfo != null) return fileInfo.FullName;

                fileInfo = fi.Directory?.Parent?.GetFiles(fi.Name, SearchOption.AllDirectories).FirstOrDefault();
                if (fileInfo == null) return null;
                return fileInfo.FullName;
            }
        }

        /// <summary>
        /// Returns the extension with exactly one leading dot, whether the helper gives it with or
        /// without one, so photo.JPG gives .JPG. A file with no extension is treated as PNG.
        /// </summary>
        private static string intelligentGetImageFileExtension(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            var extension = ZspPathHelper.GetExtension(filePath);

            if (string.IsNullOrEmpty(extension))
            {
                return ".png";
            }
            return "." + extension.Trim('.');
        }

        /// <summary>
        /// Writes a local file as the response: status 200, no-cache headers and any
        /// additionalHeaders first, then the body if ShouldSendBody allows it. Text is rewritten
        /// only when allowTextEdit is true, the content type contains "text" and the file is under
        /// 48 KiB (49152 bytes). Everything else is copied byte for byte. Every call in this class
        /// passes allowTextEdit false. A missing file, including a null path from the resolvers,
        /// gets a 404.
        /// </summary>
        private static async Task CheckSendFilePathAsync(HttpContext context, string filePath,
                                                         bool allowTextEdit, NeedModifyHtmlBeforeSending needModifyHtmlBeforeSending,
                                                         Dictionary<string, string> additionalHeaders = null)
        {
            var request = context.Request;
            var response = context.Response;

            if (File.Exists(filePath))
            {
                // Despite its name, adjustExtensions returns a MIME type, which becomes the
                // Content-Type.
                string extension = adjustExtensions(ZspPathHelper.GetExtension(filePath));
                response.ContentType = extension;

                bool isText = allowTextEdit && (extension.IndexOf("text", StringComparison.InvariantCultureIgnoreCase) >= 0);

                // FileShare.ReadWrite lets the file be read while another process has it open for
                // writing.
                await using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                // Status and headers are set before any body bytes, because they cannot change
                // once the response has started.
                response.StatusCode = StatusCodes.Status200OK;
                AddNeverCache(response);
                CheckAddHeaders(response, additionalHeaders);

                if (ShouldSendBody(request))
                {
                    LogCentral.Current.Info($"[Web server] Sending file '{filePath}'.");

                    long length = stream.Length;
                    // allowTextEdit is already part of isText, so this test comes down to isText
                    // plus the size limit.
                    if (allowTextEdit && isText && length < 48 * 1024)
                    {
                        using var ms = new MemoryStream();
                        await stream.CopyToAsync(ms);
                        var bytes = ms.ToArray();
                        if (bytes.Length > 0)
                        {
                            // The bytes are decoded as UTF-8 whatever encoding the file declares.
                            // The text then passes through the optional delegate and
                            // checkCleanupText, in that order.
                            string text = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                            if (needModifyHtmlBeforeSending != null)
                            {
                                text = needModifyHtmlBeforeSending(text);
                            }
                            text = checkCleanupText(request, text);
                            byte[] textBytes = GetBytesWithBom(text);

                            // ContentLength comes from the re-encoded bytes, not the file length,
                            // because rewriting and re-encoding can change the size.
                            response.ContentLength = textBytes.Length;
                            await response.Body.WriteAsync(textBytes);
                        }
                        else
                        {
                            response.ContentLength = 0;
                        }
                    }
                    else
                    {
                        response.ContentLength = length;
                        await stream.CopyToAsync(response.Body);
                    }
                    LogCentral.Current.Info($"[Web server] Sent file '{filePath}'.");
                }
                else
                {
                    // When ShouldSendBody rejects the request, the headers still go out and the
                    // length is reported as zero.
                    response.ContentLength = 0;
                    LogCentral.Current.Info($"[Web server] Not sending.");
                }
            }
            else
            {
                await Send404Async(context, filePath);
            }
        }

        /// <summary>
        /// Hook that receives the decoded text and returns the version to send.
        /// </summary>
        private delegate string NeedModifyHtmlBeforeSending(string html);

        /// <summary>
        /// Returns the absolute URL under which a local folder's images are served, and registers
        /// the folder the first time it is asked for. The lookup ignores case, so calls for C:\Pics
        /// and c:\pics share one entry for the server's lifetime. The URL token is the current tick
        /// count, giving /_imagefolder/&lt;ticks&gt;/. resolveFolderUri later matches request paths
        /// against that BaseUrl.
        /// </summary>
        string IInlineImageUrlConverter.MapImageFolderPathFromPseudoUrlToRealUrl(string folderPath)
        {
            using (ThisLock.EnterScope())
            {
                FolderInfo fi = _folders.FirstOrDefault(f => f.FolderPath.EqualsNoCase(folderPath));
                if (fi == null)
                {
                    var nr = DateTime.Now.Ticks;
                    fi = new FolderInfo()
                    {
                        BaseUrl = $"/_imagefolder/{nr}/",
                        BaseUrlWithProtocol = ZspPathHelper.CombineVirtual(CoreBaseFullAbsoluteUrl, "_imagefolder", nr.ToString()),
                        FolderPath = folderPath
                    };
                    _folders.Add(fi);
                }
                return fi.BaseUrlWithProtocol;
            }
        }

        /// <summary>
        /// Absolute URL of the /getimage route, which expects path, width and height query values.
        /// </summary>
        public string GetImageGetBaseUrl()
        {
            return ZspPathHelper.CombineVirtual(CoreBaseFullAbsoluteUrl, "getimage");
        }

        /// <summary>
        /// Absolute base of the /_folder route, which TryProcessRequestAsync resolves through
        /// resolveFolderUri.
        /// </summary>
        public string GetFolderGetBaseUrl()
        {
            return ZspPathHelper.CombineVirtual(CoreBaseFullAbsoluteUrl, "_folder");
        }

        string IInlineImageUrlConverter.MapImageFolderPathFromRealUrlToPseudoUrl(string realUrl)
        {
            return null;
        }

        /// <summary>
        /// Leaves text untouched unless the User-Agent contains FixUserAgentUnique. Empty or null
        /// text is returned as is.
        /// </summary>
        private static string checkCleanupText(HttpRequest request, string text)
        {
            if (string.IsNullOrEmpty(text)) return text;

            string userAgent = request.Headers["User-Agent"].ToString();
            if (string.IsNullOrEmpty(userAgent) || !userAgent.Contains(FixUserAgentUnique))
            {
                return text;
            }
            else
            {
                return PreviewHelper.RemoveInlineEditingElements(text);
            }
        }

        /// <summary>
        /// Maps a file extension, with or without its dot and in any case, to a MIME type. Script
        /// and server-page extensions are served as text/html. Unknown ones fall back to
        /// application/ plus the extension, so .PDF gives application/pdf, while .JPG gives
        /// image/jpg. An empty or null extension is returned unchanged.
        /// </summary>
        private static string adjustExtensions(string extension)
        {
            if (string.IsNullOrEmpty(extension)) return extension;

            string ext = extension.TrimStart('.').ToLowerInvariant();

            return ext switch
            {
                "html" or "cfml" or "aspx" or "php3" or "php4" or "php5" or "php6" or "phtm" or "shtm"
                    or "php" or "asp" or "jsp" or "htm" or "cfm" or "cgi" or "phtml" or "shtml"
                    or "pl" => "text/html",
                "css" => "text/css",
                "js" => "text/javascript",
                "jpeg" or "png" or "gif" or "jpg" or "bmp" => "image/" + ext,
                "swf" => "application/x-shockwave-flash",
                _ => "application/" + ext
            };
        }

        /// <summary>
        /// Turns a URL path into a file path below baseFolderPath by switching forward slashes to
        /// backslashes before combining. The result is null if it would land outside that folder.
        /// </summary>
        private static string ResolveUri(string baseFolderPath, string uri)
        {
            return ensureInsideFolder(baseFolderPath, ZspPathHelper.Combine(baseFolderPath, uri.Replace('/', '\\')));
        }

        /// <summary>
        /// Returns the full path of filePath if it lies inside folderPath, otherwise null.
        /// GetFullPath collapses ../ segments before the check. The root gets exactly one trailing
        /// separator, so with folder C:\data the path C:\database\x is rejected while C:\data\x
        /// passes. The comparison ignores case.
        /// </summary>
        private static string ensureInsideFolder(string folderPath, string filePath)
        {
            string root = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(filePath);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? full : null;
        }

        /// <summary>
        /// Routes a request by path prefix, checked in this order: /getimage, /_shared, ../_shared,
        /// /_folder, /_imagefolder. The first match handles the request and returns true; anything
        /// else goes to the base server.
        /// </summary>
        protected override async Task<bool> TryProcessRequestAsync(HttpContext context)
        {
            string uri = context.Request.Path.Value ?? string.Empty;

            if (uri.StartsWith("/getimage", StringComparison.OrdinalIgnoreCase))
            {
                string path = context.Request.Query["path"].ToString();
                int width = Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToInt32(context.Request.Query["width"].ToString());
                int height = Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToInt32(context.Request.Query["height"].ToString());

                await CheckSendImageAsync(context, path, width, height);
                return true;
            }
            else
            {
                if (uri.StartsWithNoCase("/_shared"))
                {
                    // Shared resources come from the host's resources folder. ResolveUri keeps the
                    // result inside that folder or yields null, and so a 404.
                    string rootPath = ResolveUri(MainHost.Current.ResourcesFolder.FullName, CleanUriEnd(RemoveUriStart(["/_shared"], uri)));
                    await CheckSendFilePathAsync(context, rootPath, false, null);
                    return true;
                }
                else if (uri.StartsWithNoCase("../_shared"))
                {
                    string rootPath = ResolveUri(MainHost.Current.ResourcesFolder.FullName, CleanUriEnd(RemoveUriStart(["../_shared"], uri)));
                    await CheckSendFilePathAsync(context, rootPath, false, null);
                    return true;
                }
                else if (uri.StartsWithNoCase("/_folder"))
                {
                    string filePath = resolveFolderUri(CleanUriEnd(uri));
                    await CheckSendFilePathAsync(context, filePath, false, null);
                    return true;
                }
                else if (uri.StartsWithNoCase("/_imagefolder"))
                {
                    string filePath = resolveFolderUri(CleanUriEnd(uri));
                    int width = Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToInt32(context.Request.Query["width"].ToString());
                    int height = Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToInt32(context.Request.Query["height"].ToString());
                    // Scaling happens only when a positive width or height is given. Otherwise the
                    // file goes out unchanged, with its original bytes and type.
                    if (width > 0 || height > 0)
                    {
                        await CheckSendImageAsync(context, filePath, width, height);
                    }
                    else
                    {
                        await CheckSendFilePathAsync(context, filePath, false, null);
                    }
                    return true;
                }

                return await base.TryProcessRequestAsync(context);
            }
        }

        /// <summary>
        /// Folder registrations shared by MapImageFolderPathFromPseudoUrlToRealUrl and
        /// resolveFolderUri. Both touch the list only under ThisLock, and this class only adds
        /// entries.
        /// </summary>
        private readonly List<FolderInfo> _folders = new List<FolderInfo>();

        /// <summary>
        /// Maps a request path back to a file in a registered folder. The first entry whose BaseUrl
        /// prefixes the path wins, the remainder is appended to that folder, and ensureInsideFolder
        /// rejects escapes. For BaseUrl /_imagefolder/42/ and path /_imagefolder/42/sub/a.png, the
        /// remainder is sub/a.png. Returns null when no entry matches.
        /// </summary>
        private string resolveFolderUri(string uri)
        {
            using (ThisLock.EnterScope())
            {
                FolderInfo fi = _folders.FirstOrDefault(f => uri.StartsWithNoCase(f.BaseUrl));
                if (fi == null) return null;
                string rest = uri.Substring(fi.BaseUrl.Trim().Length);
                return ensureInsideFolder(fi.FolderPath.Trim('/'), ZspPathHelper.Combine(fi.FolderPath.Trim('/'), rest));
            }
        }

        /// <summary>
        /// One registered folder: its local path plus its site-relative and absolute base URLs.
        /// </summary>
        private sealed class FolderInfo
        {
            public string FolderPath { get; set; }
            public string BaseUrl { get; set; }
            public string BaseUrlWithProtocol { get; set; }
        }
    }
}
