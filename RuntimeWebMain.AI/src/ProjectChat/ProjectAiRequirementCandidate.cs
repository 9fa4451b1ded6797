/*
 * A requirement with its title, link, visibility and linked test cases.
 */
namespace RuntimeWebMain.AI.ProjectChat;

public sealed record ProjectAiRequirementCandidate(
    int Id,
    string Title,
    string Url,
    bool IsVisible,
    IReadOnlyList<ProjectAiLinkedTestCaseCandidate> LinkedTestCases);
