using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

/// <summary>Represents a single QuickList row in render-ready form.</summary>
public sealed record TestCaseReviewQuickRowValue(
   int Id,
   IReadOnlyList<TestCaseReviewQuickCellValue> Cells,
   bool IsTruncated);
