/*
 * Holds one page of similar test-case pairs together with two nullable next-position values, and a
 * detail record that pairs a match with its text fields.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

internal sealed record SimilarTestCasePage(
    IReadOnlyList<SimilarTestCasePair> Pairs,
    int? NextAnchor,
    int? NextCandidate);

internal sealed record SimilarTestCaseDetail(
    SimilarTestCaseMatch Match,
    string Description,
    string Steps,
    string Expected,
    bool IsQuick,
    Guid UniqueId,
    DateTime DateModified);
