/*
 * Immutable records describe CI connections and the operations tied to them; the public view
 * reports only whether a secret exists, while the internal CiConnection carries the secret string
 * itself.
 */
using System;

namespace SybeNix.WebMvcApplication.Code.CiIntegration
{
    /// <summary>
    /// Enabled is true when a caller leaves it out.
    /// </summary>
    public sealed record CiConnectionInput(
        Guid Id,
        string Name,
        string BaseUrl,
        string JobPath,
        string ArtifactPath,
        string UserName,
        Guid[] ProjectIds,
        bool Enabled = true);

    public sealed record CiConnectionView(
        CiConnectionInput Settings,
        long Revision,
        bool HasSecret);

    public sealed record CiProjectConnectionView(
        Guid Id,
        string Name,
        long Revision);

    internal sealed record CiConnection(
        CiConnectionInput Settings,
        long Revision,
        string Secret);

    /// <summary>
    /// QueuePath, BuildNumber and ErrorCode are null unless given, and ConnectionRevision is stored
    /// beside ConnectionId.
    /// </summary>
    public sealed record CiOperation(
        Guid Id,
        Guid ProjectId,
        int TestRunId,
        int UserId,
        string IdentityHash,
        Guid ConnectionId,
        long ConnectionRevision,
        string RequestHash,
        CiOperationState State,
        DateTime CreatedUtc,
        string QueuePath = null,
        long? BuildNumber = null,
        string ErrorCode = null);
}
