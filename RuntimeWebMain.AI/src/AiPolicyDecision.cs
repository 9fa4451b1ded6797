/*
 * Carries the outcome of a policy check, created through Allow or Deny.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI;

public sealed class AiPolicyDecision {
    public bool IsAllowed { get; init; }
    public AiErrorCode? ErrorCode { get; init; }
    public string Message { get; init; } = string.Empty;

    public static AiPolicyDecision Allow()
        => new() { IsAllowed = true };

    /// <summary>
    /// IsAllowed stays false here, while Allow leaves ErrorCode null and Message empty.
    /// </summary>
    public static AiPolicyDecision Deny(AiErrorCode errorCode, string message)
        => new() {
            ErrorCode = errorCode,
            Message = message
        };
}
