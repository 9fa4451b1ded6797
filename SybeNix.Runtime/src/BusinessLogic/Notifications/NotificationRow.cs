namespace SybeNix.Runtime.Code.BusinessLogic.Notifications;

/// <summary>
/// A notification resolved for showing: its stored entry, the actor's name, the target's title and its path in the web.
/// </summary>
public sealed record NotificationRow(ProjectNotification Entry, string ActorName, string Title, string TargetPath);

/// <summary>
/// One page of a user's inbox: the unread count, the rows, and the id to read the next page before (null on the last page).
/// </summary>
public sealed record NotificationInbox(int UnreadCount, NotificationRow[] Rows, int? NextBeforeId);
