/*
 * Immutable records pass notification channel data for one project to views: an editable form
 * state, a channel with its attempt history, and a channel's signing secret.
 */
using SybeNix.WebMvcApplication.Code.NotificationChannels;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

/// <summary>
/// Error is optional and defaults to null.
/// </summary>
internal sealed record ProjectNotificationChannelEditor(
    string ProjectName,
    Guid? ChannelId,
    Guid RequestId,
    long Revision,
    string Name,
    string Kind,
    string[] Events,
    string? Error = null);

internal sealed record ProjectNotificationChannelHistory(
    string ProjectName,
    NotificationChannelInfo Channel,
    IReadOnlyList<NotificationChannelHistoryItem> Attempts);

internal sealed record ProjectNotificationChannelSecret(
    string ProjectName,
    Guid ChannelId,
    string ChannelName,
    string SigningSecret);
