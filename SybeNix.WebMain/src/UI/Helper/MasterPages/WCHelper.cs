/*
 * Resolves an application-relative path containing '?' or '*' file wildcards to one matching file
 * on disk. It maps the path to disk with the wildcards shielded and splits it into folder and file
 * pattern. It then lists matches with the ZetaLongPaths helpers, takes the first in descending
 * order of full name, and maps that file back to a "~/" path. Without any match the input comes
 * back unchanged.
 */
using System;
using System.Linq;
using System.Web;
using ZetaLongPaths;

namespace SybeNix.WebMain.UI.Helper.MasterPages
{
    public static class WCHelper
    {
        /// <summary>
        /// Returns the input unchanged when it is null, empty, or has no '?' or '*' after the first
        /// character. Example: "~/js/lib-*.js" with lib-1.js and lib-2.js in that folder yields
        /// "~/js/lib-2.js", which sorts first in descending order.
        /// </summary>
        public static string ReplaceWildcards(string virtualPath)
        {
            if (string.IsNullOrEmpty(virtualPath) || virtualPath.IndexOfAny(new[] { '?', '*' }) <= 0)
            {
                return virtualPath;
            }

            // The wildcards are swapped for marker text before MapPath and swapped back
            // afterwards, so the pattern reaches the physical path intact.
            string physicalPath = unprotect(HttpContext.Current.Server.MapPath(protect(virtualPath)));
            string folderPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(physicalPath);
            string filePattern = ZlpPathHelper.GetFileNameFromFilePath(physicalPath);

            ZlpFileInfo lastMatch = ZlpIOHelper.GetFiles(folderPath, filePattern)
                .OrderByDescending(info => info.FullName)
                .FirstOrDefault();

            if (lastMatch != null)
            {
                return ReverseMapPath(lastMatch.FullName);
            }

            return virtualPath;
        }

        private static string unprotect(string virtualPath)
        {
            if (!string.IsNullOrWhiteSpace(virtualPath))
            {
                return virtualPath.Replace("QuestionMark544573948578", "?").Replace("Asterisk589734589437589", "*");
            }

            return virtualPath;
        }

        private static string protect(string virtualPath)
        {
            if (!string.IsNullOrWhiteSpace(virtualPath))
            {
                return virtualPath.Replace("?", "QuestionMark544573948578").Replace("*", "Asterisk589734589437589");
            }

            return virtualPath;
        }

        /// <summary>
        /// The site root from MapPath("~") is stripped case-insensitively.
        /// </summary>
        public static string ReverseMapPath(string path)
        {
            string rootPath = HttpContext.Current.Server.MapPath("~");
            // Example: with root "C:\site", "C:\site\js\a.js" becomes "\js\a.js"... after
            // replacing backslashes and trimming leading slashes, "~/js/a.js".
            string relativePath = path.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase) ? path.Substring(rootPath.Length) : path;
            // A path outside the root keeps its full text, giving "~/" plus that text with forward
            // slashes.
            return string.Format("~/{0}", relativePath.Replace('\\', '/').TrimStart('/'));
        }
    }
}
