using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

/// <summary>Represents a fully render-ready variant block.</summary>
public sealed record TestCaseReviewVariantValue(
   int Id,
   string Title,
   bool IsPrimary,
   TestCaseReviewVariantFieldValue Preconditions,
   TestCaseReviewVariantFieldValue Steps,
   TestCaseReviewVariantFieldValue ExpectedResults,
   IReadOnlyList<TestCaseReviewQuickRowValue> QuickRows,
   bool IsTruncated);
