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

// A second copy of the two enums in NotificationKind.cs, which builds and holds all their members
// (README, "Left out of the build").
#if SYBENIX_LEFT_OUT
/// <summary>
/// The nature of an event a notification reports.
/// </summary>
public enum NotificationKind
{
    /// <summary>
    /// Values are never set explicitly, so their numbers follow declaration order and reordering
    /// changes them.
    /// </summary>
    ItemConflictHighRisk,
    ItemConflictLowRisk,
    ItemPendingTooLong,
    TestRunFinished,
}

/// <summary>
/// The previewable target a notification points at.
/// </summary>
public enum NotificationTargetKind
{
    /// <summary>
    /// Singular and plural members are separate targets; adding one in the middle shifts the
    /// numbers of the rest.
    /// </summary>
    Requirement,
    Requirements,
    Task,
    Tasks,
    SoftwareItem,
    SoftwareItems,
    Issue,
    Issues,
    Test,
    Tests,
}
#endif
