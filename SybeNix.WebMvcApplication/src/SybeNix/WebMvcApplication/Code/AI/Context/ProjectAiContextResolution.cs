/*
 * Groups a project's AI context envelope, snapshot and knowledge result; Empty sets all three to
 * null.
 */
using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.ProjectKnowledge;

namespace SybeNix.WebMvcApplication.Code.AI.Context;

public sealed record ProjectAiContextResolution(ProjectAiContextEnvelope Envelope, ProjectAiContextSnapshot Snapshot, ProjectKnowledgeResult Result) {
    public static ProjectAiContextResolution Empty { get; } = new(null, null, null);
}
