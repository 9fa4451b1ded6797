/*
 * Init-only input for a test case review: reference, version, title and primary source id strings
 * are required; the output language defaults to "de", the source list starts empty, and the focus
 * text and truncation flag are optional.
 */
using System.Text.Json.Serialization;

namespace RuntimeWebMain.AI.TestCaseReview;

public sealed class TestCaseReviewInput
{
    public required string ProjectReference { get; init; }
    public required string TestCaseReference { get; init; }
    public required string ObjectVersion { get; init; }
    public required string Title { get; init; }
    public string OutputLanguage { get; init; } = "de";
    public required string PrimarySourceId { get; init; }
    public IReadOnlyList<TestCaseReviewSource> Sources { get; init; } = Array.Empty<TestCaseReviewSource>();
    public string? Focus { get; init; }
    public bool IsContextTruncated { get; init; }
}
