/*
 * Immutable value records with no behaviour. One describes an attachment with an optional file and
 * a required root directory. One holds content with a truncation flag for each item, and one
 * groups such contents with an overall truncation flag.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SybeNix.WebMvcApplication.Code.AI.Review;

public sealed record AiReviewAttachmentValue(
    int Id,
    string DisplayName,
    string FileName,
    string Remarks,
    bool IsDynamicallyLinked,
    FileInfo? ManagedFile,
    DirectoryInfo ManagedRoot,
    DateTime DateModified);

public sealed record AiReviewAttachmentContent(
    int Id,
    string DisplayName,
    string Content,
    bool IsTruncated);

public sealed record AiReviewAttachmentContentMaterialization(
    IReadOnlyList<AiReviewAttachmentContent> Sources,
    bool IsContextTruncated);
