namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

/// <summary>Represents a single QuickList cell value pair.</summary>
public sealed record TestCaseReviewQuickCellValue(int Id, string FieldName, string HtmlValue);
