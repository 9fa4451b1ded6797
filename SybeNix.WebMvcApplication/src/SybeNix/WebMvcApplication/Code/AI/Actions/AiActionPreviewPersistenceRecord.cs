/*
 * Carries one preview's durable receipt: its token, hashed idempotency index, request fingerprint,
 * draft, state, optional commit result and three timestamps.
 */
using Newtonsoft.Json.Linq;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed record AiActionPreviewPersistenceRecord(
   string Token,
   string IdempotencyIndex,
   string RequestFingerprint,
   AiActionPreviewDraft Draft,
   AiActionPreviewState State,
   JObject? Result,
   DateTimeOffset CreatedUtc,
   DateTimeOffset ExpiresAtUtc,
   DateTimeOffset RetainUntilUtc);
