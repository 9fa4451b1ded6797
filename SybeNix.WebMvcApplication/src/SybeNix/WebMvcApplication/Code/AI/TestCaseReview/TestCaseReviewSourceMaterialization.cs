using RuntimeWebMain.AI.TestCaseReview;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

/// <summary>Bounded source records from the current workspace and its explicit references.</summary>
public sealed record TestCaseReviewSourceMaterialization(
    IReadOnlyList<TestCaseReviewSource> Sources,
    bool IsContextTruncated);
