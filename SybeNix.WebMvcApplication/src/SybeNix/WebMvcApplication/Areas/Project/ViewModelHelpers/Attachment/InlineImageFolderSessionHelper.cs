using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Attachment;

public sealed record InlineImageFolderSessionInfo(string Guid, string FolderPath);

/// <summary>
/// Keeps, per sign-in session, the inline-image folders that rewritten image links point at: a link
/// carries a random id, never the folder path. Entries live in the memory cache while the session uses them.
/// </summary>
public sealed class InlineImageFolderSessionHelper(HttpContext context)
{
    public InlineImageFolderSessionHelper(ControllerBase controller) : this(controller.HttpContext)
    {
    }

    private static readonly TimeSpan SlidingLifetime = TimeSpan.FromMinutes(20);

    /// <summary>
    /// Registers the folder (once a session) and returns the id that links use for it.
    /// </summary>
    public string PutToInlineImageFolderSession(string folderPath)
    {
        var info = new InlineImageFolderSessionInfo(System.Guid.NewGuid().ToString(), folderPath);
        var infos = Infos();
        lock (infos)
        {
            var known = infos.FirstOrDefault(item => item.FolderPath == folderPath);
            if (known != null)
                return known.Guid;
            infos.Add(info);
        }
        return info.Guid;
    }

    public IReadOnlyList<InlineImageFolderSessionInfo> GetAllInfosFromSession()
    {
        var infos = Infos();
        lock (infos)
        {
            return infos.ToArray();
        }
    }

    private List<InlineImageFolderSessionInfo> Infos()
    {
        var session = context.GetProjectAndUserInfo()?.SessionId ?? context.User.Identity?.Name ?? string.Empty;
        return context.RequestServices.GetRequiredService<IMemoryCache>().GetOrCreate(
            "InlineImageFolders:" + session,
            entry =>
            {
                entry.SlidingExpiration = SlidingLifetime;
                return new List<InlineImageFolderSessionInfo>();
            })!;
    }
}
