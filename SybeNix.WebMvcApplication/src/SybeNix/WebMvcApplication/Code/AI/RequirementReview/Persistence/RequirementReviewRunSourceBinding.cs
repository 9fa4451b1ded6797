namespace SybeNix.WebMvcApplication.Code.AI.RequirementReview.Persistence;

/// <summary>
/// Represents one source included in an exact Review analysis run.
/// </summary>
public sealed record RequirementReviewRunSourceBinding(
    string SourceId,
    string DisplayName,
    string SourceKind,
    string ObjectReference,
    bool IsTruncated);
