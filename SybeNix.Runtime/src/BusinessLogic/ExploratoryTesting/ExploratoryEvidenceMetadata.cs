/*
 * Describes attached evidence by file name, content type, byte length, SHA-256 text and an
 * inline-image flag.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting
{
    public sealed record ExploratoryEvidenceMetadata(
        Guid Id,
        string FileName,
        string ContentType,
        long Length,
        string Sha256,
        bool IsInlineImage);
}
