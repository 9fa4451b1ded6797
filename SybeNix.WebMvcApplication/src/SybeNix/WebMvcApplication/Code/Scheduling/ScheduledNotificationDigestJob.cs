/*
 * Emails each recipient one digest of their pending project notifications up to a cutoff, then
 * acknowledges the rows it has handled. Execute takes the settings clock's current UTC time as the
 * cutoff and turns the Cancelable into a simple flag. SendPending first purges digest rows older
 * than the cutoff minus retention, then walks the recipients. It stops when cancelled or when the
 * project's active digest schedule no longer has this job's id and revision. A failure for one
 * recipient is logged and the loop goes on; a single exception after the loop marks the run as
 * failed.
 */
using System.Globalization;
using System.Net.Mail;
using System.Resources;
using System.Text;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.EMails;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Notifications;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Notifications;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Code.Services.StatusReports;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.Scheduling;

internal sealed class ScheduledNotificationDigestJob(AdminAppManager manager,
    DemoAiBudgetOptions demo, NotificationDigestStore digests,
    ScheduledJobStore schedules, ScheduledJobStorageSettings settings,
    ILogger<ScheduledNotificationDigestJob> logger) : ScheduledProjectJob(manager, demo)
{
    public const string JobKind = "notification-digest";
    public override string Kind => JobKind;

    protected override void Execute(
        Project project, ScheduledJob job, Cancelable cancel) =>
        SendPending(project, job, settings.Clock.GetUtcNow().UtcDateTime,
            () => cancel(null) == CancelMode.Cancel);

    internal void SendPending(Project project, ScheduledJob job,
        DateTime cutoffUtc, Func<bool> cancelled)
    {
        var retention = ProjectNotificationService.Retention;
        var projectId = project.UniqueID;
        digests.DeleteBefore(projectId, cutoffUtc - retention);
        var recipients = digests.PendingRecipients(projectId, cutoffUtc);
        // Returning here, before the URL and SMTP checks, keeps a project without mail
        // configuration from failing when nothing is pending.
        if (recipients.Count == 0) return;
        var root = StatusShareDelivery.TrustedBase(project);
        if (root is null || !project.Settings.IsSmtpClientConfigured)
            throw new InvalidOperationException(
                "The notification digest needs a valid project web URL and SMTP configuration.");
        var failed = false;
        foreach (var userId in recipients)
        {
            // The active schedule is re-read for every recipient. An edit changes the revision,
            // and a delete leaves no match, so either one stops an older run partway through.
            if (cancelled() || schedules.FindActiveNotificationDigest(projectId) is not
                    { } latest || latest.Id != job.Id || latest.Revision != job.Revision) return;
            try { SendRecipient(project, root, userId, cutoffUtc, cancelled); }
            catch (Exception ex)
            {
                failed = true;
                // Only the exception type name and stack trace are logged, not the message.
                logger.LogWarning("Notification digest for project {ProjectId} could not be sent ({Type}). {Stack}",
                    projectId, ex.GetType().Name, new System.Diagnostics.StackTrace(ex, false));
            }
        }
        // Raised only after every recipient has been tried, so one bad address does not block the
        // others.
        if (failed) throw new InvalidOperationException(
            "At least one notification digest could not be delivered.");
    }

    /// <summary>
    /// Handles one user. It reads their rows up to the cutoff and filters them to what the user may
    /// see. It sends one email only if something is visible, then acknowledges through the id of
    /// the last row read.
    /// </summary>
    private void SendRecipient(Project project, Uri root, Guid userId,
        DateTime cutoffUtc, Func<bool> cancelled)
    {
        var projectId = project.UniqueID;
        var rows = digests.Read(projectId, userId, cutoffUtc);
        if (rows.Count == 0) return;
        var culture = digests.GetCulture(projectId, userId);
        var user = project.UserManager.GetUserByUniqueID(userId);
        // A user with no stored culture, an unknown or non-positive id, or inactive status gets no
        // mail. Their rows are still acknowledged so the same rows are not read again on the next
        // run.
        if (culture is null || user is null || user.ID <= 0 || !user.IsActive)
        {
            digests.Acknowledge(projectId, userId, rows[^1].Id); return;
        }
        var visible = ProjectNotificationService.ResolveDigest(project, user,
            rows.Select(entry => entry.Notification));
        if (visible.Count > 0)
        {
            // Throwing here comes before the acknowledgement, so the user's rows stay pending and
            // the caller counts a failure.
            if (!MailAddress.TryCreate(user.EMail, out var address)) throw new InvalidOperationException(
                "The notification digest recipient has no valid email address.");
            // Checked just before sending. A cancel or a disabled digest returns without
            // acknowledging, leaving the rows for a later run.
            if (cancelled() || !digests.IsEnabled(projectId, userId)) return;
            // The subject and body are built inside the recipient's culture scope.
            using (StatusReportMailText.UseCulture(culture))
            {
                var transport = project.Context.EMailSendingProvider;
                transport.SendEMail(new EMailInformation
                {
                    ReceiverEMailAddresses = [address.Address],
                    MessageSubject = string.Format(CultureInfo.CurrentCulture,
                        ReadText("Subject"), SingleLine(project.Name)),
                    MessageBody = Body(projectId, root, visible),
                });
            }
        }
        // Also reached when nothing was visible. If SendEMail throws, this line is skipped and the
        // rows stay pending.
        digests.Acknowledge(projectId, userId, rows[^1].Id);
    }

    /// <summary>
    /// The body is the intro line, then for each row a blank line, a "kind: title" line, an
    /// optional actor line and a login link. A root whose path is "/app/" gives basePath "/app". A
    /// TargetPath of "/items/7" then becomes returnUrl "%2Fapp%2Fitems%2F7" on a link whose path is
    /// "/app/project/account/login".
    /// </summary>
    private static string Body(Guid projectId, Uri root, IReadOnlyList<NotificationRow> rows)
    {
        var parts = new List<string> { ReadText("Intro") };
        var basePath = root.AbsolutePath.TrimEnd('/');
        foreach (var row in rows)
        {
            parts.Add("");
            var kind = ProjectNotificationLocalization.Get("Kind" + row.Entry.Kind);
            parts.Add($"{kind}: {SingleLine(row.Title)}");
            if (!string.IsNullOrWhiteSpace(row.ActorName)) parts.Add(SingleLine(row.ActorName));
            var returnUrl = Uri.EscapeDataString(basePath + row.TargetPath);
            // The relative part starts with "/" and so replaces the root's whole path, which is
            // why basePath is written into it again.
            parts.Add(new Uri(root,
                $"{basePath}/project/account/login?projectUnique={projectId:D}&returnUrl={returnUrl}")
                .AbsoluteUri);
        }
        return string.Join(Environment.NewLine, parts);
    }

    private static readonly ResourceManager Text = new(
        "SybeNix.WebMvcApplication.Localization.NotificationDigestRes",
        typeof(ScheduledNotificationDigestJob).Assembly);
    /// <summary>
    /// A missing resource key throws instead of producing empty text.
    /// </summary>
    private static string ReadText(string key) =>
        Text.GetString(key) ?? throw new MissingManifestResourceException(key);
    /// <summary>
    /// Null becomes empty, and CR and LF become spaces, so names cannot break the subject or the
    /// single-line entries.
    /// </summary>
    private static string SingleLine(string value) =>
        (value ?? "").Replace('\r', ' ').Replace('\n', ' ').Trim();
}
