using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;

namespace SybeNix.WebMvcApplication.Code.AI.TestSelection;

/// <summary>
/// Select-list option for a project release context.
/// </summary>
public sealed record ProjectAiTestSelectionReleaseContextOption(
    Guid Id,
    string Title,
    ProjectReleaseContextKind Kind,
    ProjectReleaseContextStatus Status);
