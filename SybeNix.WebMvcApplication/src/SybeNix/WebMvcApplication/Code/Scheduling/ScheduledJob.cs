using System;

namespace SybeNix.WebMvcApplication.Code.Scheduling
{
    /// <summary>
    /// A schedule as defined by the user.  Immutable.
    ///
    /// <see cref="CursorUtc"/> is reserved for data-change triggering and
    /// is left at its default value for now.
    /// </summary>
    internal sealed record ScheduledJob(
        long Id,
        string Name,
        string Kind,
        string ProjectUniqueId,
        Guid? LdapConfigurationId,
        string Cron,
        string TimeZoneId,
        bool Enabled,
        long Revision,
        DateTimeOffset CursorUtc = default)
    {
        /// <summary>
        /// Parameterless constructor with empty strings, zero ids and Enabled false; a ScheduledJob
        /// built this way matches neither kind, so IsProjectManaged is false.
        /// </summary>
        private ScheduledJob() : this(0, "", "", "", null, "", "", false, 0) { }

        /// <summary>
        /// A schedule of a project's own (no LDAP configuration) by its creator's unique id, which
        /// <see cref="CreatedBy"/> records; null leaves it to the store, which records the saving actor.
        /// </summary>
        internal ScheduledJob(long Id, string Name, string Kind, string ProjectUniqueId, Guid? CreatorUniqueId,
            string Cron, string TimeZoneId, bool Enabled, long Revision, DateTimeOffset? CursorUtc)
            : this(Id, Name, Kind, ProjectUniqueId, null, Cron, TimeZoneId, Enabled, Revision, CursorUtc ?? default)
        {
            CreatedBy = CreatorUniqueId?.ToString("D") ?? "";
        }
        
        public const string StatusReportKind  = "status-report";
        public const string RequirementSyncKind = "requirement-sync";

        public bool IsStatusReport  => Kind == StatusReportKind;
        public bool IsRequirementSync => Kind == RequirementSyncKind;

        /// <summary>
        /// Kind is compared by exact, case-sensitive string equality, so any other value, including
        /// a differently cased one, counts as not project-managed.
        /// </summary>
        public bool IsProjectManaged => IsStatusReport || IsRequirementSync;

        /// <summary>
        /// Literal requirement-sync: the serialised sync definition.
        /// Opaque to storage.
        /// </summary>
        public string? RequirementSyncDefinition { get; init; }

        /// <summary>
        /// Literal status-report: the serialised report definition.
        /// Opaque to storage.
        /// </summary>
        public string? ReportDefinition { get; init; }

        /// <summary>
        /// The serialised report state captured on save.
        /// </summary>
        public string? ReportState { get; init; }

        /// <summary>Whether a failure of this job should also be notified.</summary>
        public bool NotifyOnFailure { get; init; }

        /// <summary>History only; never an authority.</summary>
        public string CreatedBy { get; init; } = "";
        /// <summary>
        /// The audit fields are init-only and sit outside the positional parameters, so a
        /// with-expression that changes Cron or Enabled keeps them unless they are set too.
        /// </summary>
        public DateTimeOffset CreatedUtc { get; init; }
        public string ModifiedBy { get; init; } = "";
        public DateTimeOffset ModifiedUtc { get; init; }
    }

    internal sealed record ScheduledJobRun(
        long Id,
        long JobId,
        long Revision,
        string Trigger,
        string? FireId,
        DateTimeOffset DueUtc,
        int Attempt,
        long? RootRunId,
        string Status,
        string? HangfireId,
        DateTimeOffset? StartedUtc,
        DateTimeOffset? FinishedUtc,
        bool CancelRequested,
        string? Message,
        string? Error)
    {
        /// <summary>
        /// Parameterless constructor with zero ids, attempt 0, empty Trigger and Status, null
        /// timestamps and CancelRequested false.
        /// </summary>
        private ScheduledJobRun() : this(0, 0, 0, "", null, default, 0, null, "", null, null, null, false, null, null) { }
    }
}
