/*
 * Sealed positional record pairing a query plan with its timestamp, per-step results and notes.
 */
using SybeNix.RuntimeClientServerShared;

namespace RuntimeWebMain.AI.ProjectKnowledge;

public sealed record ProjectKnowledgeResult(
    ProjectKnowledgeQueryPlan Plan,
    DateTime GeneratedUtc,
    IReadOnlyList<ProjectKnowledgeStepResult> Steps,
    IReadOnlyList<string> Notes);
