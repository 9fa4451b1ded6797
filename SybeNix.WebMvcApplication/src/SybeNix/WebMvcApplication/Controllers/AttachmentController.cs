/*
 * Returns an inline image from a directory stored in the inline image session, keyed by the first
 * part of an id like "key/file.png"; any failed check returns null.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using ZetaLongPaths;
using SybeNix.WebMvcApplication.Code.Base;
using SybeNix.WebMvcApplication.ViewModels.Helper;

namespace SybeNix.WebMvcApplication.Controllers
{
    public class AttachmentController: GarravioControllerBase
    {
        public FileContentResult GetInlineImage(string id)
        {
            // Only the first two parts are used; "a/b/c" reads file "b".
            var idData = id.Split('/');
            if (idData.Length < 2)
                return null;
            var sessionKey = InlineImageSessionHelper.GetFromInlineImageSession(idData[0]);
            if (sessionKey == null)
                return null;
            if (sessionKey.Length < 2)
                return null;
            // The trailing separator stops a sibling such as "C:\img2" from matching the base
            // "C:\img".
            var basePath = ZlpPathHelper.GetFullPath(sessionKey)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                + Path.DirectorySeparatorChar;
            var result = new ZlpDirectoryInfo(sessionKey).CombineFile(idData[1]);
            var filePath = ZlpPathHelper.GetFullPath(result.FullName);
            // Rejects names like "../x" that resolve outside the session directory.
            if (!filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                return null;
            if (!result.Exists)
                return null;
            return File(result.ReadAllBytes(), 
                MimeMapping.GetMimeMapping(result.FullName));
        }
    }
}
