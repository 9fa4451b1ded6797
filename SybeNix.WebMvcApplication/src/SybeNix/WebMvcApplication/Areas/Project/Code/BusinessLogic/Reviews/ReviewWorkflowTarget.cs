namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews;

/// <summary>
/// Compact, user-scoped review/workflow target returned to the client.
/// </summary>
public sealed record ReviewWorkflowTarget(
    int Id,
    string Kind,
    string? TableName,
    string Title,
    string? Path,
    string State);

/// <summary>
/// User group attached to a review/workflow endpoint.
/// </summary>
public sealed record ReviewWorkflowGroup(int Id, string Name);
