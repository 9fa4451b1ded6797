/*
 * Record that carries notification preferences to a page: a channel choice per notification kind
 * plus digest settings.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Notifications {

  using Runtime.Code.BusinessLogic.Notifications;

  using System.Collections.Generic;

  /// <summary>
  /// The record adds no entry for a kind that is missing from Channels.
  /// </summary>
  internal sealed record NotificationPreferencesPage(
    IReadOnlyDictionary<NotificationKind, NotificationChannels> Channels,
    bool DigestEnabled,
    string DigestUnavailableReason,
    string DigestTiming,
    string DigestTimeZone
  );

}
