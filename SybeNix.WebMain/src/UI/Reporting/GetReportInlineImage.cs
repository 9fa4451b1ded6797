/*
 * Serves an image from the current project's inline images folder as an HTTP handler, scaled to
 * the width and height given in the query. The "path" parameter must name an existing file whose
 * full path lies inside that folder, or the response is a plain-text 404. A matching image is
 * loaded and passed to the scaler with the requested size. The result is saved to a temporary file
 * under the source's extension, and that file is written to the response. Any exception is logged
 * and rethrown.
 */
using System;
using System.IO;
using System.Web;

using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Imaging;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMain.Code.AppHost;

namespace SybeNix.WebMain.UI.Reporting
{
    public class GetReportInlineImage : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            try
            {
                string visualPath = context.Request["path"];
                // Both checks must pass. The folder check returns false when no project is loaded,
                // so that case also ends in the 404 branch.
                if (ZetaLongPaths.ZlpIOHelper.FileExists(visualPath) && isInInlineImagesFolder(visualPath))
                {
                    int width = ConvertHelper.ToInt32(context.Request["width"]);
                    int height = ConvertHelper.ToInt32(context.Request["height"]);

                    string extension = intelligentGetImageFileExtension(visualPath);
                    using (var loaded = ImageHelper.LoadImage(visualPath))
                    {
                        using (var reduced = ImageScaler.ReduceSizeProportionally(loaded, width, height))
                        {
                            using (var tmp = new ZetaTemporaryFileCreator(extension))
                            {
                                // The temporary file carries the source's extension. Passing true
                                // to WriteFile reads its bytes into memory, so the response is
                                // filled before the using block disposes the file creator.
                                reduced.Save(tmp.FilePath);

                                // write the image with the requested resolution
                                context.Response.WriteFile(tmp.FilePath, true);
                            }
                        }
                    }
                }
                else
                {
                    // return a file not found code
                    context.Response.ContentType = "text/plain";
                    context.Response.Write(string.Format("File '{0}' not found.", visualPath));
                    context.Response.StatusCode = 404;
                }
            }
            catch (Exception e)
            {
                LogCentral.Current.LogError("Exception during inline image retrieval.", e);
                throw;
            }
        }

        private static bool isInInlineImagesFolder(string filePath)
        {
            var project = WebFormsHost.Current?.CurrentProject;
            if (project == null || !project.IsLoaded) return false;

            string folderPath = project.HtmlEditorInlineImagesBaseFolderPath.FullName;
            // GetFullPath resolves relative segments before the prefix test. The folder gets
            // exactly one trailing separator, so "C:\img2\a.png" does not match folder "C:\img",
            // and case is ignored.
            return Path.GetFullPath(filePath).StartsWith(
                folderPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private static string intelligentGetImageFileExtension(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentNullException("filePath");

            // Example: "photo.jpg" gives ".jpg" whether GetExtension returns "jpg" or ".jpg",
            // since any dots are trimmed and one is added back; a file with no extension gets
            // ".png".
            string extension = ZetaLongPaths.ZlpPathHelper.GetExtension(filePath);
            if (string.IsNullOrEmpty(extension))
            {
                return ".png";
            }

            // this always has a dot in front
            return "." + extension.Trim(new char[] { '.' });
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
