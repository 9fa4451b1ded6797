// Left out of the build (README): second copies of types that build elsewhere with all these members, kept beside ProjectNotification.cs.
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
