using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using MimeMapping;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Attachment;
using ZetaLongPaths;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// The inline images of HTML texts: their links name a folder registered for the session
/// (InlineImageFolderSessionHelper) and a file in it.
/// </summary>
[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/Attachment")]
public sealed class AttachmentController : ProjectMvcBaseController
{
    [HttpGet("GetInlineImage")]
    public IActionResult GetInlineImage(string id)
    {
        // The id has the form "sessionId/fileName"; a slash inside the file name becomes a
        // third element and is ignored.
        var idData = (id ?? string.Empty).Split('/');
        if (idData.Length < 2)
            return NotFound();
        var sessionKey = new InlineImageFolderSessionHelper(this).GetAllInfosFromSession()
            .FirstOrDefault(info => info.Guid == idData[0])?.FolderPath;
        if (sessionKey == null)
            return NotFound();
        if (sessionKey.Length < 2)
            return NotFound();
        // The trailing separator is normalised so the prefix check below cannot match a
        // sibling folder whose name merely starts with the same text.
        var basePath = ZlpPathHelper.GetFullPath(sessionKey)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
            + Path.DirectorySeparatorChar;
        var result = new ZlpDirectoryInfo(sessionKey).CombineFile(idData[1]);
        var filePath = ZlpPathHelper.GetFullPath(result.FullName);
        // A file name holding ".." or an absolute path resolves outside the session folder and
        // is refused here.
        if (!filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            return NotFound();
        if (!result.Exists)
            return NotFound();
        // The content type is taken from the file extension only.
        return File(result.ReadAllBytes(),
            MimeUtility.GetMimeMapping(result.FullName));
    }
}
