/*
 * A completed test run with its UTC completion time, link, visibility and per-case results.
 */
namespace RuntimeWebMain.AI.ProjectChat;

public sealed record ProjectAiTestRunCandidate(
    int Id,
    string Name,
    DateTime CompletedUtc,
    string Url,
    bool IsVisible,
    IReadOnlyList<ProjectAiTestCaseResultCandidate> TestCases);
