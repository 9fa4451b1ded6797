/*
 * Stores per-recipient project notifications and re-checks each one against the recipient's
 * current access whenever it is published, listed, opened or mailed, so entries whose target is
 * gone or hidden simply drop out. Publish resolves the target first, then picks channels from the
 * recipient's stored preference or the kind's defaults, adds a Web entry to the store and hands
 * mail to a host digest queue, a caller callback or SendOptionalEmail. Read, Open, MarkAllRead and
 * ResolveDigest all go through Resolve, and batch callers share one target cache per call. Entries
 * older than Retention are filtered out when read.
 */
using System.Globalization;
using System.Net.Mail;
using System.Resources;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Comments;
using SybeNix.Runtime.Code.BusinessLogic.EMails;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Notifications;

public static class ProjectNotificationService
{
  public const int DefaultPageSize = 30;
  /// <summary>
  /// Also the batch size Scan requests from the store, so a page can span several store reads.
  /// </summary>
  public const int MaximumPageSize = 100;
  /// <summary>
  /// Only filters reads and opens by CreatedUtc; nothing here deletes older rows.
  /// </summary>
  public static readonly TimeSpan Retention = TimeSpan.FromDays(90);
  /// <summary>
  /// Looked up by the kind's enum name, with "Subject" as the fallback key for kinds that have no
  /// entry.
  /// </summary>
  private static readonly ResourceManager Text = new("SybeNix.Runtime.Code.BusinessLogic.Notifications.ProjectNotificationText", typeof(ProjectNotificationService).Assembly);

  /// <summary>
  /// Site-relative link and display title for a notification target; batch resolution caches these
  /// by target key.
  /// </summary>
  private sealed record Target(string Title, string Path);

  /// <summary>Publishes a notification; callers must send optional email outside persistence locks.</summary>
  public static bool Publish(
    Project project,
    NotificationKind kind,
    User? actor,
    User recipient,
    NotificationTargetKind targetKind,
    int targetId,
    Guid targetUniqueId,
    Action? sendLegacyEmail = null,
    Guid? detailId = null,
    bool publishWeb = true)
  {
    // A null actor gives a null ID, which never equals the recipient's ID, so actor-less events
    // still go through; a recipient from another project is rejected.
    if (actor?.ID == recipient.ID || recipient.Project != project) return false;
    NotificationChannels channels = Defaults(kind);
    // Holds the stored preference; it stays null when none exists or the store throws, and a null
    // value disables the optional-mail and digest paths unless a legacy callback is given.
    NotificationChannels? extra = null;
    // An empty targetUniqueId is stored as null so that Matches later skips the unique-id
    // comparison.
    ProjectNotification entry = new(
      Id: 0,
      RecipientId: recipient.ID,
      Kind: kind,
      ActorId: actor?.ID ?? 0,
      TargetKind: targetKind,
      TargetId: targetId,
      TargetUniqueId: targetUniqueId == Guid.Empty ? null : targetUniqueId,
      CreatedUtc: DateTime.UtcNow,
      WasRead: false,
      DetailId: detailId);
    NotificationRow? row;
    // The target is checked as the recipient before anything is stored; any exception counts as no
    // access.
    try { row = Resolve(project, recipient, entry); }
    catch (Exception exn) {
      LogCentral.Current.Warn(exn, "Cannot verify access for the project notification.");
      return false;
    }
    if (row is null) return false;

    ProjectNotificationStore store = new(project);
    try
    {
      // If GetChannels throws, channels keeps the defaults; if Add throws, the preference already
      // applies; either way mail delivery still continues.
      extra = store.GetChannels(recipient.ID, kind);
      channels = extra ?? channels;
      if (publishWeb && channels.HasFlag(NotificationChannels.Web)) store.Add(entry);
    }
    catch (Exception exn) { LogCentral.Current.Warn(exn, "Cannot persist the project notification."); }
    // The return value is true only when the legacy callback ran; queued digests and optional mail
    // both return false.
    if (!channels.HasFlag(NotificationChannels.Email)) return false;

    // Integrated production hosting can coalesce additional comment events into
    // the single normal waiting/escalation mail.
    if ((sendLegacyEmail is not null || (publishWeb && extra.HasValue)) && project.Context.Host is IProjectNotificationDigestQueue digestQueue
        && digestQueue.TryQueue(project, recipient, row.Entry))
      return false;
    // Reached only when the host has no digest queue or declined this entry.
    if (sendLegacyEmail is not null)
    {
      sendLegacyEmail();
      return true;
    }
    // Without a stored preference no mail is sent here, even for kinds whose defaults include
    // Email.
    if (publishWeb && extra.HasValue) SendOptionalEmail(project, recipient, row);
    return false;
  }

  public static NotificationInbox Read(
    Project project,
    User user,
    NotificationKind? kind = null,
    int beforeId = 0,
    int limit = DefaultPageSize)
  {
    // Throws UnauthorizedAccessException for a user that is inactive, foreign or no longer matches
    // its stored record.
    DemandUser(project, user);
    ProjectNotificationStore store = new(project);
    DateTime cutoff = DateTime.UtcNow - Retention;
    // For example, limit 0 becomes 1 and limit 500 becomes 100.
    int pageSize = Math.Clamp(limit, 1, MaximumPageSize);
    // Shared by the page query and the unread count so each target is resolved once per call; only
    // visible targets are cached.
    Dictionary<(NotificationTargetKind, int, Guid?, Guid?, bool), Target?> targets = [];
    // Refreshed once here because Resolve skips the refresh whenever a cache is passed.
    ObjectCommentService.RefreshAccess(project);

    // Scan is lazy, so Take stops fetching store batches as soon as one visible row beyond the
    // page is found.
    NotificationRow[] candidates = Scan(store, user.ID, kind, beforeId, cutoff, unreadOnly: false)
      .Select(entry => Resolve(project, user, entry, targets))
      .OfType<NotificationRow>()
      .Take(pageSize + 1)
      .ToArray();
    // With pageSize 30 and 31 visible rows, next is the Id of the 30th row, which the caller
    // passes back as beforeId.
    int? next = candidates.Length > pageSize ? candidates[pageSize - 1].Entry.Id : null;
    // Counts every unread entry within retention, ignoring the kind filter, but only those that
    // still resolve.
    int unread = Scan(store, user.ID, null, 0, cutoff, unreadOnly: true)
      .Count(entry => Resolve(project, user, entry, targets) is not null);
    return new NotificationInbox(unread, candidates.Take(pageSize).ToArray(), next);
  }

  /// <summary>
  /// Reads the store in batches of MaximumPageSize, taking the last Id of each batch as the next
  /// beforeId. A short batch ends the loop: 250 entries give reads of 100, 100 and 50; exactly 200
  /// end on an empty third read.
  /// </summary>
  private static IEnumerable<ProjectNotification> Scan(
     ProjectNotificationStore store,
     int recipientId,
     NotificationKind? kind,
     int beforeId,
     DateTime cutoff,
     bool unreadOnly)
  {
    for (; ; )
    {
      IReadOnlyList<ProjectNotification> page = store.Read(
        recipientId,
        kind,
        beforeId,
        MaximumPageSize,
        cutoff,
        unreadOnly);
      foreach (ProjectNotification entry in page) yield return entry;
      if (page.Count < MaximumPageSize) break;
      beforeId = page[^1].Id;
    }
  }

  /// <summary>Opens an owned notification and resolves its optional target.</summary>
  public static NotificationRow? Open(Project project, User user, int id)
  {
    DemandUser(project, user);
    ProjectNotificationStore store = new(project);
    // Looked up by recipient and id together, so another user's entry is never returned.
    ProjectNotification? entry = store.Get(user.ID, id);
    // Expired entries are treated exactly like missing ones.
    if (entry is null || entry.CreatedUtc < DateTime.UtcNow - Retention) return null;
    NotificationRow? row = Resolve(project, user, entry);
    if (row is null) return null;
    // Marked read only after the target resolves; the returned copy carries WasRead true without
    // reading the store again.
    store.MarkRead(user.ID, id);
    return row with { Entry = row.Entry with { WasRead = true } };
  }

  /// <summary>
  /// True only when the entry exists, is within retention and still resolves.
  /// </summary>
  public static bool MarkRead(Project project, User user, int id) => Open(project, user, id) is not null;

  public static int MarkAllRead(Project project, User user)
  {
    DemandUser(project, user);
    // Read with limit 1 still counts every resolvable unread entry; the minimum keeps hidden
    // entries out of the result, so if the store marks 5 and 3 are visible, 3 is returned.
    return Math.Min(Read(project, user, limit: 1).UnreadCount, new ProjectNotificationStore(project).MarkAllRead(user.ID));
  }

  public static NotificationChannels GetChannels(Project project, User user, NotificationKind kind)
  {
    DemandUser(project, user);
    // The stored preference wins, otherwise the kind's defaults apply.
    return new ProjectNotificationStore(project).GetChannels(user.ID, kind) ?? Defaults(kind);
  }

  /// <summary>The kind's text, as its mail's subject reads; the generic subject when no resource exists for the kind.</summary>
  public static string KindText(NotificationKind kind) =>
    Text.GetString(kind.ToString(), CultureInfo.CurrentUICulture) ?? Text.GetString("Subject", CultureInfo.CurrentUICulture)!;

  public static void SetChannels(Project project, User user, NotificationKind kind, NotificationChannels channels) =>
    SetChannels(project, user,
      new Dictionary<NotificationKind, NotificationChannels> { [kind] = channels });

  /// <summary>
  /// Replaces preferences for the given kinds in one store call.
  /// </summary>
  public static void SetChannels(
    Project project,
    User user,
    IReadOnlyDictionary<NotificationKind, NotificationChannels> channels)
  {
    DemandUser(project, user);
    // Rejects undefined kinds and any bit outside Web and Email; a value of zero is accepted and
    // turns both channels off.
    if (channels.Any(x => !Enum.IsDefined(x.Key) || (x.Value & ~(NotificationChannels.Web | NotificationChannels.Email)) != 0))
      throw new ArgumentException("Invalid notification preferences.", nameof(channels));
    new ProjectNotificationStore(project).SetChannels(user.ID, channels);
  }

  /// <summary>
  /// Four kinds default to both inbox and mail; every other kind defaults to the inbox only.
  /// </summary>
  private static NotificationChannels Defaults(NotificationKind kind) => kind switch
  {
    NotificationKind.RunHandedOver or NotificationKind.CommentMentioned
      or NotificationKind.ReviewAssigned or NotificationKind.ReviewStatusChanged =>
      NotificationChannels.Web | NotificationChannels.Email,
    _ => NotificationChannels.Web
  };

  private static void DemandUser(Project project, User user)
  {
    // The UniqueID comparison rejects a User object whose ID now belongs to a different stored
    // record.
    User? current = user.Project == project ? project.UserManager.GetUserByID(user.ID) : null;
    if (current is null || !current.IsActive || current.UniqueID != user.UniqueID) throw new UnauthorizedAccessException();
  }

  /// <summary>Resolves rows for one mail-only digest; this never publishes to the site inbox.</summary>
  public static IReadOnlyList<NotificationRow> ResolveDigest(
    Project project,
    User recipient,
    IEnumerable<ProjectNotification> entries)
  {
    // Refreshed once for the whole batch, because Resolve with a cache does not refresh.
    ObjectCommentService.RefreshAccess(project);
    DemandUser(project, recipient);
    ProjectNotificationStore store = new(project);
    Dictionary<NotificationKind, NotificationChannels> channelsByKind = [];
    Dictionary<(NotificationTargetKind, int, Guid?, Guid?, bool), Target?> cachedTargets = [];
    List<NotificationRow> rows = [];
    foreach (ProjectNotification entry in entries)
    {
      // Entries for other recipients are skipped silently instead of failing the digest.
      if (entry.RecipientId != recipient.ID) continue;
      // Channel preferences are read once per kind within the digest.
      if (!channelsByKind.TryGetValue(entry.Kind, out NotificationChannels channels))
      {
        channels = store.GetChannels(recipient.ID, entry.Kind) ?? Defaults(entry.Kind);
        channelsByKind.Add(entry.Kind, channels);
      }
      // The persisted Web flag is only eligibility; digest mail obeys the
      // dedicated email flag so inbox and mail opt-outs remain independent.
      if (!channels.HasFlag(NotificationChannels.Email)) continue;
      NotificationRow? row = Resolve(project, recipient, entry, cachedTargets);
      if (row is not null) rows.Add(row);
    }
    return rows;
  }

  /// <summary>Publishes event-time comment copies without letting later edits move them.</summary>
  public static bool PublishComment(
    Project project,
    NotificationKind kind,
    User actor,
    User recipient,
    ObjectCommentTarget target,
    Guid detailId,
    Action? sendLegacyEmail = null)
  {
    // The same strings ResolveObject maps back when it rebuilds the comment target.
    NotificationTargetKind? targetKind = target.Kind switch
    {
      "run" => NotificationTargetKind.Run,
      "test-case" => NotificationTargetKind.TestCase,
      "requirement" => NotificationTargetKind.RequirementChapter,
      "result" => NotificationTargetKind.TestResult,
      _ => null
    };
    if (targetKind is null) return false;
    Guid uniqueId;
    try
    {
      // Resolved as the actor, and the item's UniqueID is kept so that Matches rejects any
      // different object that later holds this ID.
      DBObjectBase? item = ObjectCommentService.ResolveForNotifications(project, actor, target);
      if (item is null) return false;
      uniqueId = item.UniqueID;
    }
    catch (Exception exn)
    {
      LogCentral.Current.Warn(exn, "Cannot resolve the saved comment target for notification.");
      return false;
    }
    return Publish(
      project,
      kind,
      actor,
      recipient,
      targetKind.Value,
      target.Id,
      uniqueId,
      sendLegacyEmail,
      detailId);
  }

  private static void SendOptionalEmail(Project project, User recipient, NotificationRow row)
  {
    // Mail needs SMTP, a parseable recipient address and an absolute http or https base URL with
    // no user info, query or fragment and no path starting with "//"; otherwise it returns without
    // sending.
    if (!project.Settings.IsSmtpClientConfigured
         || !MailAddress.TryCreate(recipient.EMail, out MailAddress? address)
         || !Uri.TryCreate(project.Settings.WebAccessBaseUrl, UriKind.Absolute, out Uri? root)
         || root.Scheme is not ("http" or "https") || root.UserInfo.Length != 0
         || root.Query.Length != 0 || root.Fragment.Length != 0
         || root.AbsolutePath.StartsWith("//", StringComparison.Ordinal)) return;
    string authority = root.AbsolutePath.TrimEnd('/');
    string loginPath = FormattableString.Invariant($"/project/account/login?projectUnique={project.UniqueID:D}&returnUrl=");
    // A relative reference starting with "/" replaces the root's path, so the base path is
    // prefixed again both to the login path and to the escaped return URL, e.g.
    // "/app/project/account/login?...&returnUrl=%2Fapp%2Fproject%2Ftestrun%2Fdetails%2F7".
    Uri url = new(root, authority + loginPath + Uri.EscapeDataString(authority + row.TargetPath));
    // The same lookup as KindText.
    string action = Text.GetString(row.Entry.Kind.ToString(), CultureInfo.CurrentUICulture) ?? Text.GetString("Subject", CultureInfo.CurrentUICulture)!;
    try
    {
      // The body holds the actor name, the title and the link, one per line, leaving out blank
      // values.
      project.Context.EMailSendingProvider.SendEMail(new EMailInformation
      {
        ReceiverEMailAddresses = [address.Address],
        MessageSubject = action,
        MessageBody = string.Join(Environment.NewLine, new[] { row.ActorName, row.Title, url.AbsoluteUri }
          .Where(value => !string.IsNullOrWhiteSpace(value)))
      });
    }
    catch (Exception exn) { LogCentral.Current.LogWarn("Project notification mail failed (" + exn.GetType().Name + ")." + Environment.NewLine + exn.StackTrace); }
  }

  /// <summary>Records an apply-time ticket divergence for the acting user.</summary>
  public static void PublishRequirementTicketConflict(
    Project project,
    User recipient,
    ReqChapter chapter,
    Guid conflict)
  {
    // The conflict id travels in DetailId, and actor 0 leaves the actor name empty.
    ProjectNotification probe = new(0, recipient.ID,
      NotificationKind.RequirementTicketConflict, 0, NotificationTargetKind.RequirementChapter,
      chapter.ID, chapter.UniqueID, DateTime.UtcNow, false, conflict);
    // Nothing is recorded when the recipient cannot currently see the chapter.
    if (Resolve(project, recipient, probe) is null) return;
    ProjectNotificationStore store = new(project);
    NotificationChannels channels = store.GetChannels(recipient.ID, probe.Kind) ?? Defaults(probe.Kind);
    // Only the Web channel is honoured; this path never sends mail.
    if (channels.HasFlag(NotificationChannels.Web)) store.Add(probe);
  }

  /// <summary>
  /// Returns null when the recipient is inactive or changed, when comments are disabled for a
  /// comment kind, or when the target cannot be resolved or seen; otherwise it builds the display
  /// row.
  /// </summary>
  private static NotificationRow? Resolve(
    Project project,
    User recipient,
    ProjectNotification entry,
    Dictionary<(NotificationTargetKind, int, Guid?, Guid?, bool), Target?>? cache = null)
  {
    // Batch callers refresh comment-visibility snapshots once.  Single-row
    // mail delivery keeps its self-contained permission check.
    if (cache is null) ObjectCommentService.RefreshAccess(project);
    // Same recipient check as DemandUser, but it yields null instead of throwing.
    User? current = recipient.Project == project ? project.UserManager.GetUserByID(recipient.ID) : null;
    if (current is null || !current.IsActive || current.UniqueID != recipient.UniqueID) return null;
    bool comment = entry.Kind is NotificationKind.CommentAdded or NotificationKind.CommentMentioned;
    if (comment && !project.Settings.CommentsEnabled) return null;
    // DetailId and the comment flag are part of the key because they change the resolved link.
    var cacheKey = (entry.TargetKind, entry.TargetId, entry.TargetUniqueId, entry.DetailId, comment);
    Target? target;
    // A cache hit already filled target, so this branch is empty.
    if (cache is not null && cache.TryGetValue(cacheKey, out target)) { }
    else
    {
      target = entry.TargetKind switch
      {
        NotificationTargetKind.Run or NotificationTargetKind.TestCase
          or NotificationTargetKind.RequirementChapter or NotificationTargetKind.TestResult =>
          ResolveObject(project, current, entry, comment),
        NotificationTargetKind.PlannedCase => ResolvePlannedCase(project, current, entry),
        NotificationTargetKind.Release => ResolveRelease(project, current, entry),
        _ => null
      };
      // Unresolvable targets are not cached, so they are checked again on each later lookup within
      // the batch.
      if (target is not null && cache is not null) cache[cacheKey] = target;
    }
    if (target is null) return null;
    // The actor name is read at resolve time; a missing actor or actor 0 gives an empty name.
    string? actor = entry.ActorId > 0 ? project.UserManager.GetUserByID(entry.ActorId)?.NameIntelli : null;
    return new NotificationRow(entry, actor ?? string.Empty, target.Title, target.Path);
  }

  private static Target? ResolveObject(Project project, User recipient, ProjectNotification entry, bool comment)
  {
    string? publicKind = entry.TargetKind switch
    {
      NotificationTargetKind.Run => "run",
      NotificationTargetKind.TestCase => "test-case",
      NotificationTargetKind.RequirementChapter => "requirement",
      NotificationTargetKind.TestResult => "result",
      _ => null
    };
    if (publicKind is null) return null;
    ObjectCommentTarget commentTarget = new(publicKind, entry.TargetId);
    // Checks read access as the recipient through the comment service.
    DBObjectBase? item = ObjectCommentService.ResolveForNotifications(project, recipient, commentTarget);
    if (item is null || !Matches(item, entry)) return null;
    // Detail notifications may target a deleted suffix comment; visibility is
    // safe as long as the backing object is still readable.
    if (comment && entry.DetailId is Guid detailId)
      return new(Title(item), FormattableString.Invariant(
        $"/project/comments/open?projectUnique={project.UniqueID:D}&kind={publicKind}&id={entry.TargetId}&commentId={detailId:D}"));
    // Result items with no positive variant ID resolve to null and the row is hidden.
    return item switch
    {
      TestRun => new(Title(item), FormattableString.Invariant($"/project/testrun/details/{entry.TargetId}")),
      TestCase => new(Title(item), FormattableString.Invariant($"/project/test-library/case/{entry.TargetId}")),
      ReqChapter => new(Title(item), FormattableString.Invariant($"/project/requirements/chapter/{entry.TargetId}")),
      PlannedTestCaseResultItem { PlannedTestCaseVariant.ID: > 0 } result
        => new(Title(item), FormattableString.Invariant($"/project/testcase/details/{result.PlannedTestCaseVariant.ID}")),
      _ => null
    };
  }

  /// <summary>
  /// Needs a saved run, a matching planned case, run visibility and the planned case's own view
  /// permission.
  /// </summary>
  private static Target? ResolvePlannedCase(Project project, User recipient, ProjectNotification entry)
  {
    PlannedTestCase? planned = project.TestRunManager.GetPlannedTestCaseByID(entry.TargetId);
    TestRun? run = planned?.TestRun;
    if (run is null || run.ID <= 0 || !Matches(planned!, entry)
         || ObjectCommentService.ResolveForNotifications(project, recipient, new("run", run.ID)) is null
         || !new PlannedTestCaseTreeController(project, recipient).CanViewPlannedTestCase(planned!)) return null;
    // Links to the first variant when one exists, otherwise to the run.
    PlannedTestCaseVariant? variant = planned!.Variants.FirstOrDefault();
    return new(planned.Title, variant is null
      ? FormattableString.Invariant($"/project/testrun/details/{run.ID}")
      : FormattableString.Invariant($"/project/testcase/details/{variant.ID}"));
  }

  private static Target? ResolveRelease(Project project, User recipient, ProjectNotification entry)
  {
    // For releases the unique id holds the release context Id.
    if (entry.TargetUniqueId is not Guid releaseId) return null;
    // A missing settings document or context makes the notification unresolvable.
    ProjectReleaseContext? context = new ProjectReleaseContextSettingsStore()
      .Load(project).Document?.Contexts
      .FirstOrDefault(item => item.Id == releaseId);
    if (context is null || !CanReadRelease(project, recipient, context)) return null;
    if (entry.DetailId is Guid invitationId)
    {
      // Preview serves only as an access check here; its result is discarded.
      try { new ReleaseAcceptanceInvitationStore().Preview(project, recipient, invitationId); }
      catch (Exception exn) when (exn is UnauthorizedAccessException or KeyNotFoundException or ReleaseReviewConflictException)
      {
        // Completed or deleted invitations keep the release inbox safe but stale.
        LogCentral.Current.Warn(exn, "Release acceptance notification target is unavailable.");
        return null;
      }
    }
    return new(context.Title, $"/project/releases/{context.Id:D}");
  }

  /// <summary>
  /// Mirrors the release dashboard's deleted-or-unreadable-target stale rule
  /// without selecting one release's durable content.
  /// </summary>
  public static bool CanReadRelease(Project project, User user, ProjectReleaseContext context)
  {
    // Administrators skip the per-item checks.
    if (UserManager.UserHasRole(user, UserRole.Administrator)) return true;
    TestPlanTreeController plans = new(project, user);
    TestRunTreeController runs = new(project, user);
    ReqChapterTreeController requirements = new(project, user);
    // The release is readable only if every referenced plan, run and requirement is visible; IDs
    // of deleted items are absent from these sets, and empty lists pass.
    HashSet<int> visiblePlans = project.TestPlanManager.GetAllTestPlansDeepFlat()
      .Where(plans.CanViewTestPlan).Select(p => p.ID).ToHashSet();
    HashSet<int> visibleRuns = project.TestRunManager.GetAllTestRunsDeepFlat()
      .Where(runs.CanViewTestRun).Select(r => r.ID).ToHashSet();
    HashSet<int> visibleRequirements = project.RequirementsManager.GetAllReqChaptersDeepFlat()
      .Where(requirements.CanViewChapter).Select(r => r.ID).ToHashSet();
    return context.TestPlanIds.All(visiblePlans.Contains)
      && context.TestRunIds.All(visibleRuns.Contains)
      && context.RequirementIds.All(visibleRequirements.Contains);
  }

  /// <summary>
  /// A stored unique id must match the live object, so a different object reusing the ID does not
  /// match.
  /// </summary>
  private static bool Matches(DBObjectBase item, ProjectNotification entry) =>
    item.ID > 0 && (entry.TargetUniqueId is null || item.UniqueID == entry.TargetUniqueId.Value);

  /// <summary>
  /// Objects without ITitle, or with a null title, give an empty string.
  /// </summary>
  private static string Title(DBObjectBase item) => item is ITitle titled ? titled.TitleIntelligent ?? string.Empty : string.Empty;
}
