/*
 * A test case id linked from a requirement, with a visibility flag.
 */
namespace RuntimeWebMain.AI.ProjectChat;

public sealed record ProjectAiLinkedTestCaseCandidate(int Id, bool IsVisible);
