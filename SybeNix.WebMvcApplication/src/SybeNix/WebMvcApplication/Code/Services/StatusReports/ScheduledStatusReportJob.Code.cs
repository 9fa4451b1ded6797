/*
 * Sends a scheduled one-project status report by mail and keeps its shared status link renewed
 * until the report ends. Deliver checks the demo switch and the job's revision and run, reads the
 * protected definition, loads the project, checks the creator's access and renews the link. It
 * then builds the mail text under the report's culture and sends one message to each recipient.
 * RefreshLinks walks the enabled status-report jobs, renews links only for reports that already
 * hold saved metrics, and stops a report when its end date is reached or its access is lost.
 * StatusReportMailText supplies the localized subject and body lines and the culture scope they
 * are formatted in.
 */
using System.Globalization;
using System.Net.Mail;
using System.Resources;
using SybeNix.Runtime.Code.BusinessLogic.EMails;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.StatusSharing;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Scheduling;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.Services.StatusReports;

/// <summary>Delivers protected one-project status reports.</summary>
internal sealed class ScheduledStatusReportJob(AdminAppManager manager, DemoAiBudgetOptions demo,
    ScheduledJobStore store, ScheduledJobStorageSettings settings, StatusReportProtection protection,
    ILogger<ScheduledStatusReportJob> logger)
{
    /// <summary>Status report job identifier.</summary>
    internal const string JobKind="status-report";
    private readonly AdminAppManager manager = manager;
    private readonly DemoAiBudgetOptions demo = demo;
    private readonly ScheduledJobStore store = store;
    private readonly ScheduledJobStorageSettings settings = settings;
    private readonly StatusReportProtection protection = protection;
    private readonly ILogger<ScheduledStatusReportJob> logger = logger;

    /// <summary>
    /// Returns an outcome name with two flags and new metrics state. The first flag is set only on
    /// "ReportSent". The second is set when the date, access, link or target ended the report, and
    /// cleared for schedule changes and partial sends. The metrics state is non-null only on full
    /// success. Missing mail setup, a missing public URL or a needed database upgrade throw instead
    /// of returning.
    /// </summary>
    internal StatusReportJobResult Deliver(ScheduledJob job, long runId, CancellationToken token)
    {
        // The same revision and run check repeats before renewal and before each recipient,
        // because loading and rendering take time and the schedule can change meanwhile.
        if (demo.Enabled || !store.CanDeliverStatusReport(job.Id, job.Revision, runId)) return new("ScheduleChanged", false, false, null);
        Guid projectId=Guid.Parse(job.ProjectUniqueId);
        StatusReportDefinition definition=GetDefinition(job, projectId);
        DateTimeOffset now=settings.Clock.GetUtcNow();
        // An end that is already in the past stops the report before the project is loaded at all.
        DateTimeOffset expires=LinkExpiry(now, definition.Input);
        if (expires<=now) return new("ReportDateReached", false, true, null);
        using FullLoadedProjectInfo scope=FullProjectLoader.GetInfoByUnique(job.ProjectUniqueId, manager,
            new()
            {
                ScheduledMaintenance=true,
                ThrowOnException=false
            });
        Project? project=scope.Project;
        // The loaded project must match the scheduled project id, not just be present.
        if (project is null || !project.IsLoaded || project.UniqueID!=projectId)
            return new("ReportAccessLost", false, true, null);
        ProjectUpgradeStatus? status=ProjectUpgradeConverter.ReadStatus(project);
        if (status?.IsNewer==true || status?.RequiresUpgrade==true)
            throw new InvalidOperationException("The status report project requires a database upgrade.");
        using IDisposable language=StatusReportMailText.UseCulture(definition.Culture);
        // A missing, inactive or replaced creator yields null, and so does a report target the
        // creator can no longer read; both end as "ReportAccessLost".
        User? creator=ReadCreator(project, definition);
        StatusShareProjection? projection=creator==null?null:StatusShareTargets.ReadReport(project,
            creator, definition.TargetKind, definition.TargetId,
            definition.Input.IncludeErrors, definition.Input.IncludeFindings);
        if (creator==null || projection==null) return new("ReportAccessLost", false, true, null);
        // With end mode "completed", a finished target ends the report instead of mailing it.
        if (definition.Input.EndMode=="completed" && projection.TargetCompleted)
            return new("ReportTargetCompleted", false, true, null);
        Uri? baseUri=StatusShareDelivery.TrustedBase(project);
        if (baseUri==null || !project.Settings.IsSmtpClientConfigured)
            throw new InvalidOperationException("The project mail sender or public URL is not configured.");
        if (!store.CanDeliverStatusReport(job.Id, job.Revision, runId))
            return new("ScheduleChanged", false, false, null);
        try
        {
            // Deliver passes allowCreate as true. A false result means the link was not renewed,
            // and the report ends as "ReportLinkRevoked".
            if (!Renew(project, creator, definition, job.Revision, now, expires, true))
                return new("ReportLinkRevoked", false, true, null);
        }
        catch (UnauthorizedAccessException ex)
        {
            logger.LogInformation("Status report {ScheduleId} was denied ({ErrorType}).",
                job.Id, ex.GetType().Name);
            return new("ReportAccessLost", false, true, null);
        }
        // Open counts items neither completed nor blocked: total 10, completed 6, blocked 1 gives
        // 3. Math.Max keeps it at 0 if the counts overlap.
        StatusReportMetrics current=new(projection.Total, projection.Completed, projection.Passed,
            projection.Failed, projection.Partial, projection.Blocked,
            Math.Max(0, projection.Total-projection.Completed-projection.Blocked),
            projection.TrafficLight);
        // The previous run's metrics are read back with the same project id and "metrics" purpose
        // used by Protect below. Without them the body shows no deltas and adds the "First" line.
        StatusReportMetrics? previous=job.ReportState is {Length:>0}
            ? protection.Read<StatusReportMetrics>(projectId,"metrics",job.ReportState) : null;
        // The token sits after '#' as a URL fragment; TrimEnd keeps a single slash between the
        // base and the path.
        string link=$"{baseUri.AbsoluteUri.TrimEnd('/')}/shared-status/{projectId:D}/{definition.LinkId:D}#s={definition.Token}";
        string body=StatusReportMailText.Body(definition, projection, current, previous, link, now);
        bool attach=definition.Input.Attachment is "html" or "xlsx";
        // GetTempFileName creates an empty file. The attachment is written beside it with the mode
        // as extension, and both paths are deleted in the finally block.
        string? deliveredFile=attach ? Path.GetTempFileName() : null;
        string? file=deliveredFile==null ? null : deliveredFile+"."+definition.Input.Attachment;
        int messages=0;
        try
        {
            if (file!=null) File.WriteAllBytes(file,StatusShareFiles.Render(projection,
                definition.Input.Attachment,true));
            // Recipients split on semicolons and line breaks; blank and space-only entries are
            // dropped, so an input of only separators throws here.
            string[] recipients=definition.Input.Recipients.Split(new[] {';','\r','\n'},
                StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (recipients.Length==0)
                throw new InvalidOperationException("The status report has no recipients.");
            foreach (string recipient in recipients)
            {
                // A stop after some messages went out is reported as partial rather than as a
                // schedule change.
                if (token.IsCancellationRequested || !store.CanDeliverStatusReport(job.Id,
                    job.Revision, runId))
                    return new(messages==0 ? "ScheduleChanged" : "ReportPartiallySent", false, false, null);
                // Access is checked again for every recipient, without errors or findings, so
                // revoked access halts the remaining sends.
                if (StatusShareTargets.ReadReport(project,creator,definition.TargetKind,
                    definition.TargetId,false,false)==null)
                    return new(messages==0 ? "ReportAccessLost" : "ReportPartiallySent", false, true, null);
                IEMailSendingProvider sender=project.Context.EMailSendingProvider;
                EMailInformation mail=new()
                {
                    ReceiverEMailAddresses=[recipient],
                    MessageSubject=StatusReportMailText.Get("Subject",
                        StatusReportMailText.SingleLine(projection.Title)),
                    MessageBody=body
                };
                mail.AttachmentFilePaths=file==null ? [] : [file];
                sender.SendEMail(mail);
                messages++;
            }
            // The current metrics are protected only after every recipient was sent, so a partial
            // run keeps the older comparison state.
            return new("ReportSent", true, false,protection.Protect(projectId,"metrics",current));
        }
        catch (SmtpException ex) when (messages>0)
        {
            // Only an SMTP failure after at least one sent message is turned into a partial
            // result; a failure on the first message propagates.
            logger.LogWarning(ex,"Status report {ScheduleId} was only partially delivered ({ErrorType}).",job.Id,ex.GetType().Name);
            return new("ReportPartiallySent",false,false,null);
        }
        finally
        {
            // Both paths are removed even on early return or exception; a failed delete is logged
            // and not thrown.
            if (file!=null) DeleteAttachment(file,job.Id);
            if (deliveredFile!=null) DeleteAttachment(deliveredFile,job.Id);
        }
    }

    /// <summary>Renews published status report links and removes unavailable reports.</summary>
    /// <param name="token">Signals host shutdown.</param>
    internal void RefreshLinks(CancellationToken token) { if (demo.Enabled) return;
        // RefreshLinks catches failures per job, so one failing report does not keep the others
        // from being renewed.
        foreach (ScheduledJob job in store.List().Where(job=>job.Kind==JobKind && job.Enabled))
        {
            if (token.IsCancellationRequested) return;
            if (!Guid.TryParse(job.ProjectUniqueId,out Guid projectId))
            {
                logger.LogWarning("Status report {ScheduleId} has an invalid project identifier.",job.Id);
                continue;
            }
            DateTimeOffset now=settings.Clock.GetUtcNow();
            try
            {
                StatusReportDefinition definition=GetDefinition(job,projectId);
                DateTimeOffset expires=LinkExpiry(now,definition.Input);
                if (expires<=now)
                {
                    // An expired end stops the report under the job's revision without loading the
                    // project.
                    store.StopStatusReport(projectId,job.Id,job.Revision,now,"ReportDateReached");
                    continue;
                }
                // Jobs with no saved metrics state are skipped here and left to Deliver.
                if (job.ReportState is not {Length:>0}) continue;
                using FullLoadedProjectInfo scope=FullProjectLoader.GetInfoByUnique(job.ProjectUniqueId,manager,
                    new()
                    {
                        ScheduledMaintenance=true,
                        ThrowOnException=false
                    });
                // The job is re-read after the project load so a job disabled or edited meanwhile
                // is left untouched.
                ScheduledJob? current=store.Get(job.Id);
                if (current is not {Enabled:true} || current.Revision!=job.Revision) continue;
                Project? project=scope.Project;
                if (project is not {IsLoaded:true} || project.UniqueID!=projectId
                    || ReadCreator(project,definition) is not {} creator)
                {
                    store.StopStatusReport(projectId,job.Id,job.Revision,now,"ReportAccessLost");
                    continue;
                }
                // RefreshLinks passes allowCreate as false, unlike Deliver.
                if (!Renew(project,creator,definition,job.Revision,now,expires,false))
                    store.StopStatusReport(projectId,job.Id,job.Revision,now,"ReportLinkRevoked");
            }
            catch (UnauthorizedAccessException ex)
            {
                logger.LogInformation("Status report link renewal {ScheduleId} was denied ({ErrorType}).",
                    job.Id,ex.GetType().Name);
                store.StopStatusReport(projectId,job.Id,job.Revision,now,"ReportAccessLost");
            }
            catch (Exception ex)
            {
                // Other failures are logged only; the report stays enabled and is tried again on
                // the next refresh.
                logger.LogWarning("Status report link renewal {ScheduleId} is unavailable ({ErrorType}).",job.Id,ex.GetType().Name);
            }
        }
    }

    /// <summary>
    /// A job without a stored definition throws, which RefreshLinks logs as unavailable and Deliver
    /// passes to its caller.
    /// </summary>
    private StatusReportDefinition GetDefinition(ScheduledJob job,Guid projectId) =>
        protection.Read<StatusReportDefinition>(projectId,"definition",
            job.ReportDefinition ?? throw new InvalidOperationException("Missing status report settings."))!;

    /// <summary>
    /// Both the numeric id and the unique id must match, so a different or inactive user under the
    /// same numeric id is rejected.
    /// </summary>
    private static User? ReadCreator(Project project,StatusReportDefinition definition) =>
        project.UserManager.GetUserByID(definition.CreatorId) is {IsActive:true,UniqueID:{} id} creator
        && id==definition.CreatorUniqueId ? creator : null;

    /// <summary>
    /// With no dated end, the link lasts 30 days. A dated end expires at local midnight after the
    /// end day, in the schedule's zone, capped at 30 days: an end ten days out gives day eleven's
    /// midnight, an end forty days out gives the 30-day cap.
    /// </summary>
    private static DateTimeOffset LinkExpiry(DateTimeOffset now,StatusReportInput input)
    {
        DateTimeOffset fallback=now.AddDays(30);
        if (input.EndMode!="date" || input.EndDate is not {} date || date==DateOnly.MaxValue) return fallback;
        TimeZoneInfo zone=TimeZoneInfo.FindSystemTimeZoneById(input.TimeZoneId);
        DateTime local=date.AddDays(1).ToDateTime(TimeOnly.MinValue);
        DateTimeOffset result=new(local,zone.GetUtcOffset(local));
        return result<fallback ? result : fallback;
    }

    /// <summary>
    /// Each call creates a new StatusShareStore and passes both times as UTC; the revision is
    /// passed through with the link id and token.
    /// </summary>
    private static bool Renew(Project project,User actor,StatusReportDefinition definition,long revision,
        DateTimeOffset now,DateTimeOffset expires,bool allowCreate) =>
        new StatusShareStore().RenewReportLink(project,actor,definition.LinkId,definition.Token,
            definition.TargetKind,definition.TargetId,definition.Input.IncludeErrors,
            definition.Input.IncludeFindings,revision,now.UtcDateTime,expires.UtcDateTime,allowCreate);

    /// <summary>
    /// Delete failures are logged with the exception type only, so the path does not reach the log.
    /// </summary>
    private void DeleteAttachment(string path,long scheduleId)
    {
        try
        {
            File.Delete(path);
        }
        catch (IOException ex)
        {
            logger.LogWarning("Could not remove local attachment for status report {ScheduleId} ({ErrorType}).",scheduleId,ex.GetType().Name);
        }
        catch (UnauthorizedAccessException ex)
        {
            logger.LogWarning("Could not remove local attachment for status report {ScheduleId} ({ErrorType}).",scheduleId,ex.GetType().Name);
        }
    }
}

internal static class StatusReportMailText
{
    /// <summary>
    /// GetString looks texts up by the current UI culture, which UseCulture sets.
    /// </summary>
    private static readonly ResourceManager Texts=new(
        "SybeNix.WebMvcApplication.Localization.StatusReportMail",typeof(StatusReportMailText).Assembly);
    /// <summary>
    /// Placeholders are filled using the current culture, so numbers follow the report's culture.
    /// </summary>
    internal static string Get(string key,params object[] items) =>
        string.Format(CultureInfo.CurrentCulture,Texts.GetString(key)!,items);
    /// <summary>
    /// Line breaks become spaces so titles and statuses fit a subject or a single bullet line.
    /// </summary>
    internal static string SingleLine(string text) => text.Replace('\r',' ').Replace('\n',' ').Trim();
    internal static string Body(StatusReportDefinition definition,StatusShareProjection projection,
        StatusReportMetrics current,StatusReportMetrics? previous,string liveLink,DateTimeOffset now)
    {
        // The creation time is shown in the schedule's zone in a fixed invariant format, with the
        // zone id appended.
        TimeZoneInfo zone=TimeZoneInfo.FindSystemTimeZoneById(definition.Input.TimeZoneId);
        DateTimeOffset local=TimeZoneInfo.ConvertTime(now,zone);
        List<string> lines=
        [
            projection.Title,
            Get("CreatedAt",local.ToString("yyyy-MM-dd HH:mm zzz",CultureInfo.InvariantCulture),zone.Id),
            "",
            $"{Format("Progress",current.Completed,previous?.Completed)} / {current.Total}",
            Format("Passed",current.Passed,previous?.Passed),
            Format("Failed",current.Failed,previous?.Failed),
            Format("Partial",current.Partial,previous?.Partial),
            Format("Blocked",current.Blocked,previous?.Blocked),
            Format("Open",current.Open,previous?.Open)
        ];
        // The first report has no earlier metrics to compare with and says so.
        if (previous==null) lines.Add(Get("First"));
        if (current.TrafficLight is {} light)
        {
            lines.Add(Get("TrafficLight",AcceptanceInvitationLocalization.Get("Share"+light)));
            // The earlier light is shown only when it differs from the current one; risk reasons
            // are listed only when a light exists.
            if (previous?.TrafficLight is {} previousLight && previousLight!=light)
                lines.Add(Get("PreviousLight",AcceptanceInvitationLocalization.Get("Share"+previousLight)));
            lines.AddRange(projection.Reasons.Select(reason=>ReleaseOverviewLocalization.RiskReason(reason.Code,reason.Count)));
        }
        // Each enabled section starts with a blank line and a localized heading, then one bullet
        // per item.
        void AppendItems(string label,IEnumerable<StatusShareItem> items)
        {
            lines.Add("");
            lines.Add(StatusShareText.Get(label));
            lines.AddRange(items.Select(item=>"• "+SingleLine(item.Title)+" – "+SingleLine(item.Status)));
        }
        if (projection.IncludeIssues) AppendItems("Errors",projection.Issues);
        if (projection.IncludeFindings) AppendItems("Findings",projection.Findings);
        // The mail ends with the live link and the creator's name.
        lines.AddRange(["",Get("Live"),liveLink,"",Get("ManagedBy",definition.CreatorName)]);
        return string.Join(Environment.NewLine,lines);
    }

    /// <summary>
    /// Without a prior value only the count is shown. With one, the signed change is appended: 7
    /// after 5 gives "+2", 3 after 5 gives "-2", and no change gives "0".
    /// </summary>
    private static string Format(string key,int current,int? prior) =>
        prior is not {} value ? Get(key,current)
        : Get(key,current)+Get("Delta",(current-value).ToString("+0;-0;0",CultureInfo.CurrentCulture));
    /// <summary>
    /// GetCultureInfo throws for an unknown culture name, before any culture is changed.
    /// </summary>
    internal static IDisposable UseCulture(string name)=>new MailCulture(CultureInfo.GetCultureInfo(name));
    private sealed class MailCulture : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so these capture the cultures in
        /// force before the switch.
        /// </summary>
        private readonly CultureInfo previous=CultureInfo.CurrentCulture,previousUi=CultureInfo.CurrentUICulture;
        internal MailCulture(CultureInfo culture)
        {
            // Both cultures are set: CurrentCulture drives number and date formatting,
            // CurrentUICulture the resource lookup.
            CultureInfo.CurrentCulture=culture;
            CultureInfo.CurrentUICulture=culture;
        }
        public void Dispose()
        {
            CultureInfo.CurrentCulture=previous;
            CultureInfo.CurrentUICulture=previousUi;
        }
    }
}
