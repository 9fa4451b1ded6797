using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Notifications;

/// <summary>
/// One delivery row of the per-project notification inbox, one per recipient.
/// </summary>
public sealed record ProjectNotification(
    int Id,
    int RecipientId,
    NotificationKind Kind,
    int ActorId,
    NotificationTargetKind TargetKind,
    int TargetId,
    Guid? TargetUniqueId,
    DateTime CreatedUtc,
    bool WasRead = false,
    Guid? DetailId = null);

