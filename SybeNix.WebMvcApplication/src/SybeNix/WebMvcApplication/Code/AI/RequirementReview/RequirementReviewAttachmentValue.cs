/*
 * Carries one attachment's metadata and file locations into the requirement attachment
 * materializer; ManagedFile may be null.
 */
namespace SybeNix.WebMvcApplication.Code.AI.RequirementReview;

using System.IO;

public sealed record RequirementReviewAttachmentValue(
    int Id,
    string DisplayName,
    string FileName,
    string Remarks,
    bool IsDynamicallyLinked,
    FileInfo? ManagedFile,
    DirectoryInfo ManagedRoot,
    DateTime DateModified);
