/*
 * Holds one immutable entry of an exploratory session, linked by session id and revision, with
 * optional evidence metadata.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting
{
    public sealed record ExploratoryEntry(
        Guid Id,
        Guid SessionId,
        long Revision,
        int AuthorId,
        string AuthorName,
        DateTime CreatedUtc,
        ExploratoryEntryKind Kind,
        string Text,
        ExploratoryEvidenceMetadata? Evidence);
}
