/*
 * Requirements and test runs collected for project chat, plus optional collection notes and a
 * truncation flag.
 */
namespace RuntimeWebMain.AI.ProjectChat;

public sealed record ProjectAiChatDataset(
    IReadOnlyList<ProjectAiRequirementCandidate> Requirements,
    IReadOnlyList<ProjectAiTestRunCandidate> TestRuns,
    IReadOnlyList<string>? CollectionNotes = null,
    bool IsCollectionTruncated = false);
