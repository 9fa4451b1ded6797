#if NETFRAMEWORK
using ReleaseDate = System.DateTime;
#else
using ReleaseDate = System.DateOnly;
#endif

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;

public sealed record ProjectReleaseContext(
    Guid Id,
    string Title,
    ProjectReleaseContextKind Kind,
    ProjectReleaseContextStatus Status,
    ReleaseDate? StartDate,
    ReleaseDate? EndDate,
    string ExternalReference,
    IReadOnlyList<int> TestPlanIds,
    IReadOnlyList<int> TestRunIds,
    IReadOnlyList<int> RequirementIds);

/// <summary>
/// Version is the document format, starting at 1; Revision starts at 0 in Empty.
/// </summary>
public sealed record ProjectReleaseContextDocument(
    int Version,
    long Revision,
    IReadOnlyList<ProjectReleaseContext> Contexts)
{
    public static ProjectReleaseContextDocument Empty => new(1, 0, Array.Empty<ProjectReleaseContext>());
}

public sealed record ProjectReleaseContextValidationIssue(string Code, string Path);
