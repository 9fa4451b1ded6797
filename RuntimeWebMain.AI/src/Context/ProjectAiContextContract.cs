/*
 * A version tag for project AI context and a cap of four references.
 */
#nullable disable
namespace RuntimeWebMain.AI.Context;

public static class ProjectAiContextContract {
    public const string Version = "project-ai-context/v1";
    public const int MaximumReferences = 4;
}
