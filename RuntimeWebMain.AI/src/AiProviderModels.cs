/*
 * Carries data between the AI runtime and its provider adapters: content parts that may hold raw
 * bytes, the outcome of a provider probe together with its capabilities, and a provider exception
 * that adds an error code, a retry hint, an HTTP status and a retry delay to its message.
 */
using System.Net;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI;

public sealed class AiProviderContentPart
{
    public AiContentPartKind Kind { get; init; }

    public string? Text { get; init; }

    public string? ReferenceId { get; init; }

    public string? FileName { get; init; }

    public string? MimeType { get; init; }

    /// <summary>
    /// Binäre Rohdaten liegen ausschließlich im server-internen Providerpaket.
    /// Sie dürfen nicht in gemeinsame API-Modelle kopiert oder serialisiert werden.
    /// </summary>
    public ReadOnlyMemory<byte> Data { get; init; }
}

public sealed class AiProviderProbeResult
{
    public bool IsSuccess { get; init; }

    public string Message { get; init; } = null!;

    public AiProviderCapabilitiesModel Capabilities { get; init; } = new();
}

/// <summary>
/// The message and inner exception go to the base Exception, and the other arguments become
/// read-only properties; by default an error is not retryable and has no status or delay.
/// </summary>
public sealed class AiProviderException(
    AiErrorCode errorCode,
    string message,
    bool isRetryable = false,
    HttpStatusCode? statusCode = null,
    int? retryAfterSeconds = null,
    Exception? exception = null) : Exception(message, exception)
{
    public AiErrorCode ErrorCode { get; } = errorCode;

    public bool IsRetryable { get; } = isRetryable;

    public HttpStatusCode? StatusCode { get; } = statusCode;

    public int? RetryAfterSeconds { get; } = retryAfterSeconds;
}
