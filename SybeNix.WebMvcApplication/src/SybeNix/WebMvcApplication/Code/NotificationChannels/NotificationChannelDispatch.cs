using System;

namespace SybeNix.WebMvcApplication.Code.NotificationChannels;

/// <summary>
/// Claimed outbox-rij die de worker in-process kan verzenden.
/// Deze metadata blijft naast Payload, zodat retryplanning zonder policy-lookup kan werken.
/// </summary>
internal sealed class NotificationChannelDispatch
{
	/// <summary>
	/// Outbox row id; the worker works from this claimed copy, so retry planning reads Attempt and
	/// the other fields here rather than looking up policy again.
	/// </summary>
	public string Id { get; set; } = "";
	public string ProjectId { get; set; } = "";
	public string ChannelId { get; set; } = "";
	public string EventKind { get; set; } = "";
	public long Revision { get; set; }
	/// <summary>
	/// Count of attempts already made for this row; retry planning reads it directly from the
	/// claim.
	/// </summary>
	public int Attempt { get; set; }
	public string Payload { get; set; } = "";
	// v8.7.6.27: samengevoelde levering (BUG-30008390900201).
	public int Occurrences { get; set; }
	// v8.7.10.16: bundelvenster — StartedUtc uit de claim als verankering (BUG-30008390900301).
	public long? StartedUtc { get; set; }
}

/// <summary>
/// Werkt met gewone .NET-typen en belandt daardoor niet direct in EF, API, renderer noch een kanaaleffectklasse.
/// </summary>
internal sealed record NotificationChannelDestination(
	string Kind,
	string Address,
	string SigningSecret);

/// <summary>
/// Occurrences defaults to 1, so existing callers that announce a single event need no change.
/// </summary>
internal sealed record NotificationChannelEvent(
	string Kind,
	string Title,
	string ObjectName,
	string ProjectName,
	string TargetUrl,
	DateTimeOffset OccurredUtc,
	// v8.7.5.29: samengevoelde bundel — default één, zodat bestaande caller niets hoeft te wijzigen.
	int Occurrences = 1);

/// <summary>
/// StatusCode stays null when no HTTP response came back; Retryable tells the worker whether to
/// reschedule.
/// </summary>
internal sealed record NotificationChannelAttempt(
	int? StatusCode,
	string Outcome,
	bool Retryable);
