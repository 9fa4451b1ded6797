using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Capabilities;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

/// <summary>
/// Describes the complete identity and shape of an AI command draft before the server
/// stores it or creates its opaque user-visible preview handle.
/// </summary>
/// <param name="Actor">The server-resolved actor that owns the draft.</param>
/// <param name="CapabilityId">The immutable capability identifier selected for the draft.</param>
/// <param name="IdempotencyKey">The raw client idempotency key. It is stored only as protected draft data.</param>
/// <param name="Arguments">The schema-validated command arguments.</param>
/// <param name="TargetFingerprint">The stable target identity/revision fingerprint proposed by the capability.</param>
/// <param name="Preview">The bounded user-visible preview payload.</param>
/// <param name="Lifetime">The draft lifetime measured by the server clock.</param>
public sealed record AiActionPreviewDraft(
    AiActionActorBinding Actor,
    string CapabilityId,
    string IdempotencyKey,
    JObject Arguments,
    string TargetFingerprint,
    JObject Preview,
    TimeSpan Lifetime);

/// <summary>
/// The stable result of preparing an AI action draft.
/// </summary>
/// <param name="Token">The opaque token persisted by the client and supplied to commit.</param>
/// <param name="CapabilityId">The immutable capability identifier.</param>
/// <param name="ExpiresAtUtc">The fixed server-time expiry for the preview handle.</param>
/// <param name="Preview">The bounded preview returned to the client.</param>
/// <param name="IsReplay">True when an existing committed idempotent preview answered the request.</param>
public sealed record AiActionPreviewHandle(
    string Token,
    string CapabilityId,
    DateTimeOffset ExpiresAtUtc,
    JObject Preview,
    bool IsReplay);

/// <summary>
/// The stable result of committing (or safely replaying) an AI action preview.
/// </summary>
/// <param name="CapabilityId">The immutable capability identifier.</param>
/// <param name="Result">The bounded result returned to the client.</param>
/// <param name="IsReplay">True when the original bounded result was returned.</param>
public sealed record AiActionCommitHandle(
    string CapabilityId,
    JObject Result,
    bool IsReplay);
