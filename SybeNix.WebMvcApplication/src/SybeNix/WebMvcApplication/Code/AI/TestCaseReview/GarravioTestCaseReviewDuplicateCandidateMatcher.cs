namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

/// <summary>
/// Transient, fachlicher Duplikat-Kandidatenwert ohne EF-Designer-State.
/// </summary>
public sealed record TestCaseReviewDuplicateCandidateValue(
    int TestCaseId,
    string Title,
    string? Description,
    string? Steps,
    string? ExpectedResults);

/// <summary>
/// Transient Duplikat-Kandidatentreffer mit Ähnlichkeitswerten.
/// </summary>
public sealed record TestCaseReviewDuplicateCandidateMatch(
    TestCaseReviewDuplicateCandidateValue Candidate,
    double Similarity,
    System.Collections.Generic.IReadOnlyDictionary<string, double> FieldSimilarities);
