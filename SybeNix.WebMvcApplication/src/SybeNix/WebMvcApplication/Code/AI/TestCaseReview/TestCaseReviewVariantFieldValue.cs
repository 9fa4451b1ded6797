namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

/// <summary>Represents a single variant field value for panel rendering.</summary>
public sealed record TestCaseReviewVariantFieldValue(bool HasDirectValue, string EffectiveHtml);
