/*
 * One test case's result within a run: its outcome, visibility, link and linked defects.
 */
namespace RuntimeWebMain.AI.ProjectChat;

public sealed record ProjectAiTestCaseResultCandidate(
    int TestCaseId,
    string Title,
    string Url,
    bool IsVisible,
    ProjectAiTestOutcome Outcome,
    IReadOnlyList<ProjectAiDefectLinkCandidate> DefectLinks);
