namespace SybeNix.WebMvcApplication.Code.AI.RequirementReview.Persistence;

/// <summary>
/// Represents the tracked Review binding between the existing AI execution
/// store and the corresponding requirement/source snapshot.
/// </summary>
public sealed record RequirementReviewRunBinding(
    Guid ExecutionId,
    string ProjectReference,
    string UserReference,
    int RequirementId,
    string RequirementReference,
    string RequirementTitle,
    string ObjectVersion,
    string ContractVersion,
    string PrimarySourceId,
    string OutputLanguage,
    bool IsContextTruncated,
    IReadOnlyList<RequirementReviewRunSourceBinding> Sources,
    DateTime CreatedUtc);
