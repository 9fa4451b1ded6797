/*
 * Positional record of an error code, a retryable flag and a nullable retry delay, compared by
 * value.
 */
using System;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration {
    public sealed record RequirementTestGenerationExecutionError(
        AiErrorCode Code,
        Boolean IsRetryable,
        Int32? RetryAfterSeconds
    );
}
