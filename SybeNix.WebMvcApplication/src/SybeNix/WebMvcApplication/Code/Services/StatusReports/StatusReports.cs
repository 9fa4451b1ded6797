/*
 * Manages each user's status report schedules for a project. Every public operation first reloads
 * the calling user from the project, then reads stored jobs whose report definition is protected
 * per project and kept only for its creator. Prepare checks the target and turns the input into a
 * canonical form plus a cron text. It rejects projects that need a schema upgrade or lack mail and
 * a public base address. Save wraps the protected definition in a ScheduledJob for
 * ScheduledJobService, TryCreate builds time-limited reports on Save, and Describe works out the
 * next send time.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.StatusSharing;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Configuration;
using SybeNix.WebMvcApplication.Code.Scheduling;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.Services.StatusReports;

internal sealed class StatusReportSubscriptions(
    ScheduledJobStore store,
    ScheduledJobService schedules,
    StatusReportProtection protection,
    ScheduledJobStorageSettings settings,
    DemoAiBudgetOptions demo,
    ILogger<StatusReportSubscriptions> logger)
{
    /// <summary>
    /// Skips jobs that cannot be read, belong to another creator, or whose target the actor can no
    /// longer see, so the list can be shorter than the store's.
    /// </summary>
    internal IReadOnlyList<StatusReportSubscription> List(Project project, User user)
    {
        var actor = DemandActor(project, user);
        var subscriptions = new List<StatusReportSubscription>();
        foreach (var job in store.ListStatusReports(project.UniqueID))
        {
            var definition = ReadOwned(project, actor, job);
            if (definition is null)
            {
                continue;
            }

            var target = ReadTarget(project, actor, definition);
            if (target is not null)
            {
                subscriptions.Add(Describe(job, definition, target.Title));
            }
        }

        return subscriptions;
    }

    /// <summary>
    /// Returns null instead of throwing when the job is missing, unreadable, owned by someone else
    /// or its target is gone. The ! marks hold because target is non-null only when both job and
    /// definition were read.
    /// </summary>
    internal StatusReportSubscription? Get(Project project, User user, long id)
    {
        var actor = DemandActor(project, user);
        var job = store.GetStatusReport(project.UniqueID, id);
        var definition = ReadOwned(project, actor, job);
        var target = definition is null ? null : ReadTarget(project, actor, definition);
        return target is null ? null : Describe(job!, definition!, target.Title);
    }

    /// <summary>
    /// Runs the same checks as Save without storing, and returns the normalized input, e.g.
    /// recipients joined by ';' with duplicates removed.
    /// </summary>
    internal StatusReportInput Validate(Project project, User user, string kind, string targetId, StatusReportInput input)
    {
        var actor = DemandActor(project, user);
        return Prepare(project, actor, kind, targetId, input).Input;
    }

    internal StatusReportSubscription Save(
        Project project,
        User user,
        string kind,
        string targetId,
        long id,
        long revision,
        StatusReportInput input)
    {
        var actor = DemandActor(project, user);
        var prepared = Prepare(project, actor, kind, targetId, input);
        var target = prepared.Target;
        StatusReportDefinition definition;
        // Id 0 means a new schedule: the definition gets a new Guid, a new token and the current
        // UI culture.
        if (id == 0)
        {
            definition = new StatusReportDefinition(
                actor.ID,
                actor.UniqueID,
                actor.NameIntelli,
                kind,
                target,
                Guid.NewGuid(),
                StatusReportDefinition.CreateToken(),
                CultureInfo.CurrentUICulture.Name,
                prepared.Input);
        }
        else
        {
            var existing = store.GetStatusReport(project.UniqueID, id);
            var owned = ReadOwned(project, actor, existing);
            // An existing schedule may not change kind or target, and must still be owned and
            // visible; every such case gives the same "unavailable" error.
            if (owned is null || owned.TargetKind != kind || owned.TargetId != target ||
                ReadTarget(project, actor, owned) is null)
            {
                throw new UnauthorizedAccessException("Status report is unavailable.");
            }

            // A revision mismatch or a disabled job means the schedule was changed or stopped
            // after the caller loaded it.
            if (existing!.Revision != revision || !existing.Enabled)
            {
                throw new InvalidOperationException("The status report schedule changed.");
            }

            // Only a changed recipient list (compared case-insensitively) or changed error or
            // findings options replace the token; time, rhythm or end edits keep it.
            var rotate = !string.Equals(
                             owned.Input.Recipients,
                             prepared.Input.Recipients,
                             StringComparison.OrdinalIgnoreCase) ||
                         owned.Input.IncludeErrors != prepared.Input.IncludeErrors ||
                         owned.Input.IncludeFindings != prepared.Input.IncludeFindings;
            definition = owned with
            {
                Input = prepared.Input,
                Token = rotate ? StatusReportDefinition.CreateToken() : owned.Token
            };
        }

        // Creator, target and input live in the protected ReportDefinition, keyed by project id
        // and the "definition" purpose that ReadOwned uses to read it back.
        var job = new ScheduledJob(
            id,
            "status-report",
            "status-report",
            project.UniqueID.ToString("D"),
            CreatorUniqueId: null,
            prepared.Cron,
            prepared.Input.TimeZoneId,
            true,
            revision,
            default)
        {
            ReportDefinition = protection.Protect(project.UniqueID, "definition", definition)
        };
        // Describe uses the job returned by the service, not the one built here.
        job = schedules.SaveStatusReport(job, actor.UniqueID.ToString("D"));
        return Describe(job, definition, prepared.Title);
    }

    /// <summary>
    /// Saves a new report that ends with <paramref name="activeUntilUtc"/>, for a recipient of
    /// <see cref="RalvenorStatusReportRecipientPolicy"/>. The target "schedule" stands for the target of the
    /// user's latest live link of the kind; such a standing report is kept as the user's report settings too.
    /// False when the report is refused; true with an error when it cannot be saved, and true with no
    /// schedule when the recipient has no address.
    /// </summary>
    internal bool TryCreate(Project project, User user, string kind, string id, string? title, string recipient,
        DateTime activeUntilUtc, StatusReportInput input, out StatusReportSubscription? stored, out string? error)
    {
        stored = null;
        error = null;
        // Only the literal id "schedule" goes through StatusShareStore; any other id is used as
        // given, and a null target refuses the report.
        var target = id == "schedule" ? new StatusShareStore().Options(project, user, kind, id)?.TargetId : id;
        if (target is null)
        {
            return false;
        }

        // This changes the caller's input object; an empty resolved list returns true with stored
        // still null.
        input.Recipients = RalvenorStatusReportRecipientPolicy.Resolve(project, user, recipient);
        if (input.Recipients.Length == 0)
        {
            return true;
        }

        // Forces an end on the date part of activeUntilUtc; NormalizeInput rejects it when the
        // next send falls after that day.
        input.EndMode = "date";
        input.EndDate = DateOnly.FromDateTime(activeUntilUtc);
        try
        {
            // Always saved as a new schedule, with id 0 and revision 0.
            stored = Save(project, user, kind, target, 0, 0, input);
            if (target != id)
            {
                // Settings are kept only for "schedule" targets; Preference is the recipient's
                // position in Choices, or -1 when it is absent.
                input.Preference = RalvenorStatusReportRecipientPolicy.Choices.ToList().IndexOf(recipient);
                RalvenorConfigurationOptions.SaveStatusReportInput(UserExtensions.GetUserConfiguration(project, user), input);
            }
        }
        catch (UnauthorizedAccessException)
        {
            // A refusal returns false, the known failures below return true with a localized
            // error, and any other exception propagates.
            return false;
        }
        catch (ProjectSchemaUpgradeRequiredException)
        {
            error = WorkflowText.AdminWeb_ProjectUpgradeRequired;
        }
        catch (StatusReportConfigurationException)
        {
            error = StatusReportUiText.Get("MailConfiguration");
        }
        catch (ArgumentException)
        {
            error = StatusReportUiText.Get("Invalid");
        }

        return true;
    }

    /// <summary>
    /// Checks ownership and target visibility, then returns QueueStatusReport's result unchanged.
    /// </summary>
    internal long SendNow(Project project, User user, long id, long revision)
    {
        var actor = DemandActor(project, user);
        var job = store.GetStatusReport(project.UniqueID, id);
        var definition = ReadOwned(project, actor, job);
        if (definition is null || ReadTarget(project, actor, definition) is null)
        {
            throw new UnauthorizedAccessException("Status report is unavailable.");
        }

        return schedules.QueueStatusReport(project.UniqueID, id, revision);
    }

    /// <summary>
    /// Unlike SendNow, stopping needs only ownership, so a report whose target is no longer visible
    /// can still be stopped.
    /// </summary>
    internal bool Stop(Project project, User user, long id, long revision)
    {
        var actor = DemandActor(project, user);
        var owned = ReadOwned(project, actor, store.GetStatusReport(project.UniqueID, id));
        if (owned is null)
        {
            throw new UnauthorizedAccessException("Status report is unavailable.");
        }

        return schedules.StopStatusReport(project.UniqueID, id, revision);
    }

    private (StatusReportInput Input, string Cron, string Title, string Target) Prepare(
        Project project,
        User actor,
        string kind,
        string targetId,
        StatusReportInput input)
    {
        // Target and input checks run before the upgrade check, so malformed input throws
        // ArgumentException even on a project that needs upgrading.
        var target = NormalizeTarget(kind, targetId);
        var (stored, cron) = NormalizeInput(input);
        var upgrade = ProjectUpgradeConverter.ReadStatus(project);
        // Both an outdated schema and a newer one block saving.
        if (upgrade is { RequiresUpgrade: true } or { IsNewer: true })
        {
            throw new ProjectSchemaUpgradeRequiredException();
        }

        // Visibility is checked with the normalized include flags; a null projection means the
        // actor cannot see the target.
        var projection = StatusShareTargets.Read(
                             project,
                             actor,
                             kind,
                             target,
                             stored.IncludeErrors,
                             stored.IncludeFindings) ??
                         throw new UnauthorizedAccessException("Status report target is unavailable.");
        if (!project.Settings.IsSmtpClientConfigured || StatusShareDelivery.TrustedBase(project) is null)
        {
            throw new StatusReportConfigurationException();
        }

        return (stored, cron, projection.Title, target);
    }

    private (StatusReportInput Input, string Cron) NormalizeInput(StatusReportInput input)
    {
        // Limits the raw text to 4096 characters; the split list is limited to 20 addresses
        // further down.
        if (input.Recipients is not { Length: > 0 and <= 4096 })
        {
            throw new ArgumentException("Invalid status report recipients.", nameof(input.Recipients));
        }

        // Requires exact 24-hour "HH:mm", e.g. "07:30"; "7:30" fails.
        if (!TimeOnly.TryParseExact(
                input.Time,
                "HH:mm",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out var time))
        {
            throw new ArgumentException("Invalid status report time.", nameof(input.Time));
        }

        if (input.TimeZoneId is not { Length: > 0 and <= 128 } ||
            !TimeZoneInfo.TryFindSystemTimeZoneById(input.TimeZoneId, out var zone))
        {
            throw new ArgumentException("Invalid status report time zone.", nameof(input.TimeZoneId));
        }

        if (input.EndMode is not ("date" or "completed"))
        {
            throw new ArgumentException("Invalid status report end mode.", nameof(input.EndMode));
        }

        if (input.Attachment is not ("none" or "html" or "xlsx"))
        {
            throw new ArgumentException("Invalid status report attachment.", nameof(input.Attachment));
        }

        // The weekday goes straight into the cron day-of-week field, where 0 is Sunday.
        if (input.Rhythm == "weekly" && input.Weekday is < 0 or > 6)
        {
            throw new ArgumentException("Invalid status report weekday.", nameof(input.Weekday));
        }

        // Day 31 is accepted; the cron then fires only in months that have that day.
        if (input.Rhythm == "monthly" && input.MonthDay is < 1 or > 31)
        {
            throw new ArgumentException("Invalid status report day of month.", nameof(input.MonthDay));
        }

        var recipients = input.Recipients.Split(
                [',', ';', '\r', '\n'],
                StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
        if (recipients.Length is < 1 or > 20 ||
            recipients.Any(address => address.Length > 254 || !System.Net.Mail.MailAddress.TryCreate(
                address,
                out var parsed) || !string.Equals(address, parsed.Address, StringComparison.Ordinal)))
        {
            throw new ArgumentException("Invalid status report recipients.", nameof(input.Recipients));
        }

        // Minute comes first, then hour, without leading zeros: weekly on Monday at 07:05 gives "5
        // 7 * * 1".
        var prefix = FormattableString.Invariant($"{time.Minute} {time.Hour}");
        var cron = input.Rhythm switch
        {
            "daily" => $"{prefix} * * *",
            "weekly" => FormattableString.Invariant($"{prefix} * * {input.Weekday}"),
            "monthly" => FormattableString.Invariant($"{prefix} {input.MonthDay} * *"),
            _ => throw new ArgumentException("Invalid status report rhythm.", nameof(input.Rhythm))
        };
        // Cronos computes the next occurrence in the chosen zone from the settings clock; false
        // excludes the current instant itself.
        var next = Cronos.CronExpression.Parse(cron)
            .GetNextOccurrence(settings.Clock.GetUtcNow(), zone, false);
        // The next send's local date must not be after EndDate. Daily at 07:30 with 07:30 already
        // past today needs EndDate tomorrow or later.
        if (input.EndMode == "date" &&
            (input.EndDate is not { } endDate || next is null ||
             DateOnly.FromDateTime(TimeZoneInfo.ConvertTime(next.Value, zone).DateTime) > endDate))
        {
            throw new ArgumentException(
                "The status report end date must include the next send time.",
                nameof(input.EndDate));
        }

        // Fields the rhythm or end mode does not use are reset (Weekday and MonthDay to 1, EndDate
        // to null), so the stored form carries no stale values.
        var stored = new StatusReportInput
        {
            Recipients = string.Join(';', recipients),
            Rhythm = input.Rhythm,
            Time = time.ToString("HH:mm", CultureInfo.InvariantCulture),
            TimeZoneId = zone.Id,
            EndMode = input.EndMode,
            EndDate = input.EndMode == "date" ? input.EndDate : null,
            Weekday = input.Rhythm == "weekly" ? input.Weekday : 1,
            MonthDay = input.Rhythm == "monthly" ? input.MonthDay : 1,
            IncludeErrors = input.IncludeErrors,
            IncludeFindings = input.IncludeFindings,
            Attachment = input.Attachment
        };
        return (stored, cron);
    }

    private User DemandActor(Project project, User user)
    {
        // Access is denied in demo mode, for a project with an empty id, for a user object from
        // another project, or for a missing id; otherwise the user is reloaded from the project.
        var saved = demo.Enabled || project.UniqueID == Guid.Empty || !ReferenceEquals(user.Project, project) ||
                    user.ID <= 0 || user.UniqueID == Guid.Empty
            ? null
            : project.UserManager.GetUserByID(user.ID);
        // The reloaded user must be active and have the same UniqueID, so a numeric id that now
        // belongs to someone else is rejected.
        return saved is not null && saved.IsActive && saved.UniqueID == user.UniqueID
            ? saved
            : throw new UnauthorizedAccessException("Status reports are unavailable.");
    }

    private StatusReportDefinition? ReadOwned(Project project, User actor, ScheduledJob? job)
    {
        string? protectedValue = job?.ReportDefinition;
        if (protectedValue is null)
        {
            return null;
        }

        try
        {
            var definition = protection.Read<StatusReportDefinition>(
                project.UniqueID,
                "definition",
                protectedValue);
            // Ownership needs both the numeric id and the UniqueID to match the actor.
            return definition.CreatorId == actor.ID && definition.CreatorUniqueId == actor.UniqueID
                ? definition
                : null;
        }
        catch (Exception exception) when (exception is CryptographicException or JsonException or
                                              InvalidOperationException)
        {
            // Only the exception type is logged; the unreadable definition is treated as not
            // owned, so callers report it as unavailable.
            logger.LogWarning(
                "Cannot read status report schedule {ScheduleId} ({FailureType}).",
                job!.Id,
                exception.GetType().Name);
            return null;
        }
    }

    private static string NormalizeTarget(string kind, string targetId)
    {
        // Run and plan targets must be positive digits-only integers, e.g. "0042" becomes "42";
        // releases must be non-empty Guids, written in "D" form.
        var target = kind switch
        {
            "run" or "plan" when int.TryParse(
                                    targetId,
                                    NumberStyles.None,
                                    CultureInfo.InvariantCulture,
                                    out var owner)
                                && owner > 0 => owner.ToString(CultureInfo.InvariantCulture),
            "release" when Guid.TryParse(targetId, out var release) && release != Guid.Empty =>
                release.ToString("D"),
            _ => null
        };
        return target ?? throw new ArgumentException("Invalid status report target.");
    }

    private static StatusShareProjection? ReadTarget(
        Project project,
        User actor,
        StatusReportDefinition definition) =>
        StatusShareTargets.Read(
            project,
            actor,
            definition.TargetKind,
            definition.TargetId,
            definition.Input.IncludeErrors,
            definition.Input.IncludeFindings);

    private StatusReportSubscription Describe(ScheduledJob job, StatusReportDefinition definition, string title)
    {
        // Next stays null for a disabled job, an unknown time zone, or a next send whose local
        // date is after EndDate.
        DateTimeOffset? next = null;
        if (job.Enabled && TimeZoneInfo.TryFindSystemTimeZoneById(job.TimeZoneId, out var zone))
        {
            next = Cronos.CronExpression.Parse(job.Cron)
                .GetNextOccurrence(settings.Clock.GetUtcNow(), zone, false);
            if (next is not null &&
                definition.Input is { EndMode: "date", EndDate: { } endDate } &&
                DateOnly.FromDateTime(TimeZoneInfo.ConvertTime(next.Value, zone).DateTime) > endDate)
            {
                next = null;
            }
        }

        return new(
            job.Id,
            job.Revision,
            definition.TargetKind,
            definition.TargetId,
            title,
            definition.Input,
            job.Enabled,
            next,
            definition.CreatorName);
    }
}

/// <summary>
/// Prepare throws this when SMTP is not configured or no trusted base address exists; TryCreate
/// turns it into the mail configuration message.
/// </summary>
internal sealed class StatusReportConfigurationException()
    : InvalidOperationException("Project mail and the public web address must be configured.");
