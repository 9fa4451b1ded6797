
/*
 * Mutable row shape of a stored KI investigation job. It holds status and step counts, version,
 * project and user references, an idempotency key hash, a protected payload string, and UTC
 * creation and modification times.
 */
using Microsoft.Extensions.Options;

using RuntimeWebMain.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Investigations;

internal sealed class AiInvestigationRow
{
    public Guid JobId { get; set; }
    public int Status { get; set; }
    public int CompletedStepCount { get; set; }
    public int TotalStepCount { get; set; }
    public Guid VersionId { get; set; }
    public string ProjectReference { get; set; } = string.Empty;
    public string UserReference { get; set; } = string.Empty;
    public string IdempotencyKeyHash { get; set; } = string.Empty;
    public string ProtectedPayload { get; set; } = string.Empty;
    public DateTime CreatedUtc { get; set; }
    public DateTime ModifiedUtc { get; set; }
}
