/*
 * Reports the final outcome of a change-intelligence mutation as a success flag plus a string
 * code. Every failure carries Guid.Empty and the default ProjectChangeEntityKind, so EntityId and
 * Kind mean something only when IsSuccess is true.
 */
using System;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

public sealed record ProjectChangeIntelligenceMutationResult(
    bool IsSuccess,
    string Code,
    Guid EntityId,
    ProjectChangeEntityKind Kind,
    bool WasCreated)
{
    /// <summary>
    /// Only Success sets a real id, kind and created flag; the failure factories differ from each
    /// other only in their Code string.
    /// </summary>
    public static ProjectChangeIntelligenceMutationResult Success(Guid id, ProjectChangeEntityKind kind, bool created) =>
        new(true, "success", id, kind, created);

    public static ProjectChangeIntelligenceMutationResult Conflict() =>
        new(false, "conflict", Guid.Empty, default, false);

    public static ProjectChangeIntelligenceMutationResult InvalidStored() =>
        new(false, "invalid_stored_document", Guid.Empty, default, false);

    public static ProjectChangeIntelligenceMutationResult InvalidRequest() =>
        new(false, "invalid_request", Guid.Empty, default, false);

    public static ProjectChangeIntelligenceMutationResult NotFound() =>
        new(false, "not_found", Guid.Empty, default, false);
}
