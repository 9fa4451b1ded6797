/*
 * Declares records for notification channels, their save results with a signing secret, outcomes,
 * and delivery history, plus an exception that carries a code.
 */
namespace SybeNix.WebMvcApplication.Code.NotificationChannels;

internal sealed record NotificationChannelInfo(
    Guid Id,
    string Name,
    string Kind,
    string[] Events,
    long Revision);

internal sealed record NotificationChannelSaveResult(
    NotificationChannelInfo Channel,
    string SigningSecret);

internal enum NotificationChannelResult
{
    Success,
    Invalid,
    Conflict
}

internal sealed record NotificationChannelOutcome(
    NotificationChannelResult Result,
    NotificationChannelSaveResult? Saved);

internal sealed record NotificationChannelHistoryItem(
    Guid DeliveryId,
    string EventKind,
    DateTimeOffset AttemptedUtc,
    int Attempt,
    int? StatusCode,
    string Outcome);

/// <summary>
/// The same code string becomes both the exception message and the Code property.
/// </summary>
internal sealed class NotificationChannelStoreException(string code) : Exception(code)
{
    internal string Code { get; } = code;
}
