/*
 * Two immutable records for answering an acceptance invitation by request id: the reply itself,
 * and a response that adds RespondedUtc.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

public sealed record ReleaseAcceptanceInvitationReply(
    Guid RequestId,
    ReleaseAcceptanceOutcome Outcome,
    string Comment,
    IReadOnlyList<string> OpenPoints);

public sealed record ReleaseAcceptanceInvitationResponse(
    Guid RequestId,
    ReleaseAcceptanceOutcome Outcome,
    string Comment,
    IReadOnlyList<string> OpenPoints,
    DateTime RespondedUtc);
