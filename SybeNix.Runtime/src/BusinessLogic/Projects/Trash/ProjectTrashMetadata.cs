/*
 * Immutable record describing one trash entry: its ID, kind, title, original path and location,
 * access string, deleting user, UTC deletion and expiry times, and object count.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash
{
    internal sealed record ProjectTrashMetadata(
        Guid Id,
        string Kind,
        string Title,
        string OriginalPath,
        ProjectTrashLocation Original,
        string? OriginAccess,
        int DeletedByUserId,
        DateTime DeletedUtc,
        DateTime ExpiresUtc,
        int ObjectCount);
}
