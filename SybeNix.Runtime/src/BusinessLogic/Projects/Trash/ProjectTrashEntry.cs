/*
 * Holds one trashed object: where it came from, who deleted it and when, when it expires, its
 * payload bytes with a payload version, and an optional origin access value.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash
{
    public sealed record ProjectTrashEntry(
        Guid Id,
        string Kind,
        int ObjectId,
        string Title,
        string OriginalPath,
        string OriginalParentKind,
        int OriginalParentId,
        int DeletedByUserId,
        DateTime DeletedUtc,
        DateTime ExpiresUtc,
        int ObjectCount,
        int PayloadVersion,
        byte[] Payload,
        string? OriginAccess = null);
}
