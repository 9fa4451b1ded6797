/*
 * Finds, creates and configures the admin SQLite database file. GetConnection resolves folder and
 * file from configuration on every call, runs the table script once per distinct connection string
 * under a shared lock, and returns a closed connection. ConfigureConnection adds a StateChange
 * handler that sets the busy timeout and WAL journal each time that connection opens.
 * CreateConnection gives any other file the same open-time setup but creates no folder or tables.
 * ConfigureDapper registers process-wide text handlers for DateTimeOffset and Guid, which apply
 * only to Dapper calls made after it runs.
 */
using System.Data;
using System.Globalization;
using Dapper;
using Microsoft.Data.Sqlite;
using SybeNix.RuntimeBase.Code.Config;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;

/// <summary>
/// The web server's own SQLite database (settings, schedules, AI, CI and notification stores). Its
/// folder is the "adminDatabaseFolderPath" setting, else App_Data beside the binaries. The tables
/// hold the columns the stores' SQL names; columns carry no declared type except numbers and flags.
/// </summary>
public static class AdminDatabaseStorageHelper
{
    /// <summary>
    /// File name inside DatabaseFolderPath; together they form the DataSource of ConnectionString.
    /// </summary>
    private const string DatabaseFileName = "garravio.sqlite";
    /// <summary>
    /// One lock guards both the schema check in GetConnection and the one-time registration in
    /// ConfigureDapper, so the two never run at the same time.
    /// </summary>
    private static readonly Lock SchemaLock = new();
    /// <summary>
    /// Connection string whose tables were last created; null until the first GetConnection. If the
    /// configured folder changes, the string differs and the script runs again for the new file;
    /// only the latest string is remembered, so switching back and forth reruns it each time.
    /// </summary>
    private static string? _schemaCreatedFor;
    /// <summary>
    /// Set once by ConfigureDapper and never reset, because the Dapper handlers are global for the
    /// process.
    /// </summary>
    private static bool _dapperConfigured;

    /// <summary>
    /// Read afresh on each access, so a changed setting takes effect on the next call without a
    /// restart.
    /// </summary>
    public static DirectoryInfo DatabaseFolderPath
    {
        // Builds a new DirectoryInfo each time; it does not check that the folder exists.
        get
        {
            // A null, empty or whitespace-only setting counts as not configured.
            string? configured = FlexibleConfigurationManager.AppSettings["adminDatabaseFolderPath"];
            // A relative configured path is resolved against the process's current directory by
            // Path.GetFullPath, not against the binaries folder as the App_Data default is.
            return new DirectoryInfo(string.IsNullOrWhiteSpace(configured)
                ? Path.Combine(AppContext.BaseDirectory, "App_Data")
                : Path.GetFullPath(configured));
        }
    }

    /// <summary>
    /// ReadWriteCreate lets SQLite create the file when it is missing, but not its folder;
    /// GetConnection creates that folder first.
    /// </summary>
    public static string ConnectionString => new SqliteConnectionStringBuilder
    {
        DataSource = Path.Combine(DatabaseFolderPath.FullName, DatabaseFileName),
        Mode = SqliteOpenMode.ReadWriteCreate
    }.ToString();

    /// <summary>
    /// A closed connection to the admin database; the folder and the tables are made on first use.
    /// </summary>
    public static SqliteConnection GetConnection()
    {
        // Computed once and reused for both the schema check and the returned connection, so a
        // configuration change during the call cannot split them across two files.
        string connectionString = ConnectionString;
        // Concurrent first callers wait here so the script runs only once. Every call takes the
        // lock, and calls block while another call is running the script.
        lock (SchemaLock)
        {
            // Plain string comparison, so the same file reached through a differently formatted
            // path still counts as new; the IF NOT EXISTS script makes such a rerun harmless.
            if (_schemaCreatedFor != connectionString)
            {
                // Creates any missing parent folders and does nothing when the folder already
                // exists.
                DatabaseFolderPath.Create();
                // The using releases this setup connection when the if block ends; it is separate
                // from the connection returned to the caller.
                using var connection = new SqliteConnection(connectionString);
                ConfigureConnection(connection);
                // With the tables of the stores that declare their own (notification channels, retest tracker notes).
                connection.Execute(Schema + global::SybeNix.WebMvcApplication.Code.NotificationChannels.NotificationChannelStore.Schema + global::SybeNix.WebMvcApplication.Code.Scheduling.RetestTrackerNoteStore.Schema);
                // Assigned only after the script succeeds, so if it throws, the next call tries
                // again.
                _schemaCreatedFor = connectionString;
            }
        }

        // A fresh connection for each call. The caller opens it and disposes it; nothing here
        // tracks it.
        var result = new SqliteConnection(connectionString);
        // Without this the caller's connection would open without the busy timeout and could fail
        // at once on a locked database.
        ConfigureConnection(result);
        return result;
    }

    /// <summary>
    /// Opens no file here and creates neither folder nor tables. The file's folder must already
    /// exist, and the mode comes from the caller.
    /// </summary>
    public static SqliteConnection CreateConnection(FileInfo file, SqliteOpenMode mode)
    {
        // Uses the full path of the given file, independent of DatabaseFolderPath.
        var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file.FullName, Mode = mode }.ToString());
        ConfigureConnection(connection);
        // Returned closed, like GetConnection.
        return connection;
    }

    /// <summary>
    /// Every opened connection writes ahead to a log and waits for a busy database instead of failing.
    /// </summary>
    public static void ConfigureConnection(SqliteConnection connection)
    {
        connection.StateChange += (sender, e) =>
        {
            if (e.CurrentState != ConnectionState.Open)
                return;
            // The sender is the connection raising the event, so the command runs on that same
            // connection. The command is disposed when the handler ends.
            using var command = ((SqliteConnection)sender).CreateCommand();
            // busy_timeout is in milliseconds, so 30000 means a locked database is retried for up
            // to 30 seconds before SQLite reports it busy. The timeout applies only to this
            // connection and must be set on every open. The WAL journal mode is stored in the
            // database file itself.
            command.CommandText = "PRAGMA busy_timeout = 30000; PRAGMA journal_mode = WAL;";
            command.ExecuteNonQuery();
        };
    }

    /// <summary>
    /// SQLite keeps dates and GUIDs as text; Dapper reads and writes them through these handlers.
    /// </summary>
    public static void ConfigureDapper()
    {
        // Shares SchemaLock, so two concurrent first callers cannot both register the handlers.
        lock (SchemaLock)
        {
            // Later calls return at once, which makes the method safe to call repeatedly.
            if (_dapperConfigured)
                return;
            // Dapper's built-in mapping is removed first; otherwise it would keep handling
            // DateTimeOffset and the custom handler would not be used.
            SqlMapper.RemoveTypeMap(typeof(DateTimeOffset));
            // Registration is process-wide and affects every Dapper call, not only calls on this
            // helper's connections.
            SqlMapper.AddTypeHandler(new DateTimeOffsetHandler());
            // Guid has a built-in mapping too, removed here for the same reason as DateTimeOffset.
            SqlMapper.RemoveTypeMap(typeof(Guid));
            // After this, Guid parameters are written as text and read back from text or bytes.
            SqlMapper.AddTypeHandler(new GuidHandler());
            // Set only after all four registration steps complete.
            _dapperConfigured = true;
        }
    }

    /// <summary>
    /// Stores times as UTC text and reads them back from whatever shape the provider returns.
    /// </summary>
    private sealed class DateTimeOffsetHandler : SqlMapper.TypeHandler<DateTimeOffset>
    {
        /// <summary>
        /// Converts to UTC first: a value of 14:30 at +02:00 is stored as 12:30 with the suffix
        /// +00:00. Every value has the same fixed width and offset, so text order matches time
        /// order in comparisons and in the Status and DueUtc index.
        /// </summary>
        public override void SetValue(IDbDataParameter parameter, DateTimeOffset value) =>
            parameter.Value = value.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.fffffff+00:00", CultureInfo.InvariantCulture);

        /// <summary>
        /// A DateTimeOffset is returned as is. A DateTime keeps its clock time and is marked UTC
        /// without conversion. Anything else is parsed as text, and text without an offset is taken
        /// as UTC.
        /// </summary>
        public override DateTimeOffset Parse(object value) => value switch
        {
            DateTimeOffset offset => offset,
            DateTime dateTime => new DateTimeOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Utc)),
            _ => DateTimeOffset.Parse(Convert.ToString(value, CultureInfo.InvariantCulture)!, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal)
        };
    }

    /// <summary>
    /// Stores Guids as text, matching the TEXT columns of the schema.
    /// </summary>
    private sealed class GuidHandler : SqlMapper.TypeHandler<Guid>
    {
        /// <summary>
        /// Written in the default hyphenated form that Guid.ToString produces.
        /// </summary>
        public override void SetValue(IDbDataParameter parameter, Guid value) => parameter.Value = value.ToString();

        /// <summary>
        /// A byte array goes to the Guid byte constructor, which needs exactly 16 bytes; any other
        /// value is parsed as text, so the hyphenated form written by SetValue reads back.
        /// </summary>
        public override Guid Parse(object value) => value is byte[] bytes ? new Guid(bytes) : Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture)!);
    }

    /// <summary>
    /// Safe to run on every new connection string: each table and index uses IF NOT EXISTS, and the
    /// seed rows use INSERT OR IGNORE, so reruns add no duplicates. Columns without a declared type
    /// store values exactly as bound. The partial unique index rejects a second run with the same
    /// job, revision and FireId but allows any number of runs with a null FireId. The script ends
    /// with a semicolon, so the schemas GetConnection appends start as new statements.
    /// </summary>
    private const string Schema = """
        CREATE TABLE IF NOT EXISTS [Values] (
            [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
            [Name] TEXT NOT NULL UNIQUE,
            [Value] TEXT NULL);
        CREATE TABLE IF NOT EXISTS [ScheduledJobs] (
            [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
            [Name] TEXT NOT NULL,
            [Kind] TEXT NOT NULL,
            [ProjectUniqueId] TEXT NOT NULL,
            [ParametersJson] TEXT NULL,
            [Cron] TEXT NOT NULL,
            [TimeZoneId] TEXT NOT NULL,
            [Enabled] INTEGER NOT NULL DEFAULT 1,
            [Revision] INTEGER NOT NULL DEFAULT 1,
            [CursorUtc] TEXT NOT NULL,
            [NotifyOnFailure] INTEGER NOT NULL DEFAULT 0,
            [CreatedBy] TEXT NOT NULL DEFAULT '',
            [CreatedUtc] TEXT NOT NULL,
            [ModifiedBy] TEXT NOT NULL DEFAULT '',
            [ModifiedUtc] TEXT NOT NULL,
            [Deleted] INTEGER NOT NULL DEFAULT 0);
        CREATE TABLE IF NOT EXISTS [ScheduledJobRuns] (
            [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
            [JobId] INTEGER NOT NULL REFERENCES [ScheduledJobs] ([Id]),
            [Revision] INTEGER NOT NULL,
            [Trigger] TEXT NOT NULL,
            [FireId] TEXT NULL,
            [DueUtc] TEXT NOT NULL,
            [Attempt] INTEGER NOT NULL DEFAULT 0,
            [RootRunId] INTEGER NULL,
            [Status] TEXT NOT NULL DEFAULT 'Queued',
            [HangfireId] TEXT NULL,
            [StartedUtc] TEXT NULL,
            [FinishedUtc] TEXT NULL,
            [CancelRequested] INTEGER NOT NULL DEFAULT 0,
            [Message] TEXT NULL,
            [Error] TEXT NULL);
        CREATE UNIQUE INDEX IF NOT EXISTS [IX_ScheduledJobRuns_Fire] ON [ScheduledJobRuns] ([JobId], [Revision], [FireId]) WHERE [FireId] IS NOT NULL;
        CREATE INDEX IF NOT EXISTS [IX_ScheduledJobRuns_Status] ON [ScheduledJobRuns] ([Status], [DueUtc]);
        CREATE TABLE IF NOT EXISTS [LoadedProjects] (
            [ProjectUnique] TEXT NOT NULL,
            [TimeStamp] TEXT NULL,
            [ClientMachineUnique] TEXT NULL,
            [UserUnique] TEXT NULL);
        CREATE TABLE IF NOT EXISTS [Users] (
            [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
            [Name] TEXT NULL,
            [SamName] TEXT NULL,
            [Domain] TEXT NULL,
            [EMail] TEXT NULL,
            [IsActive] INTEGER NOT NULL DEFAULT 1,
            [LastLogin] TEXT NULL,
            [TimeStamp] TEXT NULL,
            [LastProjectName] TEXT NULL);
        CREATE TABLE IF NOT EXISTS [AiAccessRules] (
            [ScopeKind],
            [ScopeReference],
            [SubjectKind],
            [SubjectReference],
            [RuleId],
            [Effect],
            [CreatedUtc],
            [ModifiedUtc],
            PRIMARY KEY ([RuleId]));
        CREATE TABLE IF NOT EXISTS [AiAccessScopes] (
            [ScopeKind],
            [ScopeReference],
            [IsEnabled] INTEGER,
            [DefaultEffect],
            [ModifiedUtc],
            PRIMARY KEY ([ScopeKind], [ScopeReference]));
        CREATE TABLE IF NOT EXISTS [AiActionPreviews] (
            [Token],
            [IdempotencyIndex] NUMERIC,
            [RequestFingerprint],
            [ProtectedDraft],
            [ProtectedResult],
            [State],
            [CreatedUtc],
            [ExpiresUtc],
            [RetainUntilUtc],
            [ModifiedUtc],
            PRIMARY KEY ([Token]));
        CREATE TABLE IF NOT EXISTS [AiAuditEvents] (
            [EventId],
            [TimeStampUtc],
            [EventKind],
            [ExecutionId],
            [ProfileId],
            [ScenarioId],
            [UserReference],
            [ProjectReference],
            [CorrelationId],
            [MetadataJson],
            PRIMARY KEY ([EventId]));
        CREATE TABLE IF NOT EXISTS [AiDemoBudgetLock] (
            [LockMarker] NUMERIC,
            [LockId],
            [LastReservedUtc],
            PRIMARY KEY ([LockId]));
        CREATE TABLE IF NOT EXISTS [AiDemoBudgetReservations] (
            [AccountHash],
            [Tokens] NUMERIC,
            [CostUsd] NUMERIC,
            [AttemptId],
            [ReservedUtc],
            PRIMARY KEY ([AttemptId]));
        CREATE TABLE IF NOT EXISTS [AiEvaluationCandidates] (
            [CandidateId],
            [Revision] NUMERIC,
            [Status],
            [SourceFeatureId],
            [SourceCapabilityId],
            [SourceResultKind],
            [SourceReason],
            [FeedbackCountSnapshot],
            [BaseCaseId],
            [CheckKind],
            [DataClassification],
            [ProtectedCheckValue],
            [CreatedByPseudonym],
            [ReviewedByPseudonym],
            [CreatedUtc],
            [ModifiedUtc],
            [ReviewedUtc],
            PRIMARY KEY ([CandidateId]));
        CREATE TABLE IF NOT EXISTS [AiEvaluationRatings] (
            [RunId],
            [ReviewerReference],
            [RatingId],
            [RubricVersion],
            [RatedUtc],
            [GateStatus],
            [WeightedAverageScore] NUMERIC,
            [FailedDimensionIdsJson],
            [ScoresJson],
            PRIMARY KEY ([RatingId]));
        CREATE TABLE IF NOT EXISTS [AiEvaluationRuns] (
            [RunId],
            [ManifestVersion],
            [RubricVersion],
            [SuiteId],
            [SuiteVersion],
            [StartedUtc],
            [CompletedUtc],
            [StartedBy],
            [GateStatus],
            [CaseCount] NUMERIC,
            [PassedCaseCount] NUMERIC,
            [CriticalFailureCount] NUMERIC,
            [AverageDurationMilliseconds] NUMERIC,
            [KnownCost] NUMERIC,
            [UnknownCostCaseCount] NUMERIC,
            [KnownTotalTokens] NUMERIC,
            [ReportJson],
            PRIMARY KEY ([RunId]));
        CREATE TABLE IF NOT EXISTS [AiExecutionAdmissionLock] (
            [LockMarker] NUMERIC,
            [LockId],
            PRIMARY KEY ([LockId]));
        CREATE TABLE IF NOT EXISTS [AiExecutionAttachments] (
            [ExecutionId],
            [ReferenceId],
            [OwnerScopeHash],
            [FileName],
            [MimeType],
            [ByteLength] NUMERIC,
            [ProtectedContent],
            [CreatedUtc],
            [ExpiresUtc],
            PRIMARY KEY ([ReferenceId]));
        CREATE TABLE IF NOT EXISTS [AiExecutionIdempotency] (
            [ExecutionId],
            [RequestHash],
            [ScopeHash],
            [IdempotencyKey],
            [CreatedUtc],
            [ExpiresUtc],
            PRIMARY KEY ([ScopeHash]));
        CREATE TABLE IF NOT EXISTS [AiExecutionPayloads] (
            [ProtectedResult],
            [ProtectedError],
            [ExecutionId],
            [ProtectedRequest],
            [RequestExpiresUtc],
            [ResultExpiresUtc],
            PRIMARY KEY ([ExecutionId]));
        CREATE TABLE IF NOT EXISTS [AiExecutionUsage] (
            [InputTokens] NUMERIC,
            [OutputTokens] NUMERIC,
            [TotalTokens] NUMERIC,
            [CostAmount] NUMERIC,
            [CostCurrency] NUMERIC,
            [ExecutionId],
            [RecordedUtc],
            [ReasoningTokens] NUMERIC,
            [CacheReadTokens] NUMERIC,
            [CacheWriteTokens] NUMERIC,
            [CostSource] NUMERIC,
            PRIMARY KEY ([ExecutionId]));
        CREATE TABLE IF NOT EXISTS [AiExecutions] (
            [ProjectReference],
            [Status],
            [CreatedUtc],
            [ExecutionId],
            [ReservedTokens] NUMERIC,
            [CompletedUtc],
            [ErrorCode],
            [UserReference],
            [IdempotencyKey],
            [ScenarioId],
            [ProfileId],
            [ProviderKind],
            [DataZone],
            [CallerKind],
            [CorrelationId],
            [RequestHash],
            [ConfigurationVersion],
            [ConfigurationSnapshotJson],
            [ExpiresUtc],
            [AttemptCount] NUMERIC,
            [CancellationRequestedUtc],
            [LeaseOwner],
            [LeaseExpiresUtc],
            [LastHeartbeatUtc],
            [ProviderCallStartedUtc],
            [StartedUtc],
            PRIMARY KEY ([ExecutionId]));
        CREATE TABLE IF NOT EXISTS [AiFeedback] (
            [ProjectPseudonym],
            [ActorPseudonym],
            [SubjectPseudonym],
            [FeedbackId],
            [FeatureId],
            [CapabilityId],
            [ResultKind],
            [Sentiment],
            [Reason],
            [OutcomeClass],
            [Surface],
            [CreatedUtc],
            [ModifiedUtc],
            [ExpiresUtc],
            PRIMARY KEY ([FeedbackId]));
        CREATE TABLE IF NOT EXISTS [AiGovernancePolicies] (
            [ScopeKind],
            [ScopeReference],
            [IsEnabled] INTEGER,
            [PolicyId],
            [MaximumRequestsPerMinute] NUMERIC,
            [MaximumConcurrentExecutions] NUMERIC,
            [MaximumInputCharacters] NUMERIC,
            [MaximumRequestBytes] NUMERIC,
            [MaximumOutputTokens] NUMERIC,
            [MonthlyTokenWarningLimit] NUMERIC,
            [MonthlyTokenHardLimit] NUMERIC,
            [MonthlyCostWarningLimit] NUMERIC,
            [MonthlyCostHardLimit] NUMERIC,
            [CostCurrency] NUMERIC,
            [CreatedUtc],
            [ModifiedUtc],
            PRIMARY KEY ([PolicyId]));
        CREATE TABLE IF NOT EXISTS [AiInvestigationJobs] (
            [ProjectReference],
            [UserReference],
            [ModifiedUtc],
            [JobId],
            [IdempotencyKeyHash],
            [Status],
            [CompletedStepCount] NUMERIC,
            [TotalStepCount] NUMERIC,
            [VersionId],
            [ProtectedPayload],
            [CreatedUtc],
            PRIMARY KEY ([JobId]));
        CREATE TABLE IF NOT EXISTS [AiKnowledgeGuidelines] (
            [ModifiedUtc],
            [GuidelineId],
            [Revision] NUMERIC,
            [ProtectedPayload],
            [CreatedUtc],
            [ModifiedBy],
            PRIMARY KEY ([GuidelineId]));
        CREATE TABLE IF NOT EXISTS [AiProfileAssignments] (
            [ScenarioId],
            [IsEnabled] INTEGER,
            [ScopeKind],
            [ProjectReference],
            [ProfileId],
            [AssignmentId],
            [CreatedUtc],
            [MaximumSensitivity] NUMERIC,
            [ModifiedUtc],
            PRIMARY KEY ([AssignmentId]));
        CREATE TABLE IF NOT EXISTS [AiProjectChatTurns] (
            [ChatId],
            [TurnCount] NUMERIC,
            [SequenceNumber] NUMERIC,
            [ExecutionId],
            [TurnId],
            [Status],
            [ProtectedAnswer],
            [ProtectedError],
            [ProviderCaption],
            [ModelCaption],
            [CompletedUtc],
            [ProtectedQuestion],
            [ProtectedEvidence],
            [CreatedUtc],
            PRIMARY KEY ([TurnId]));
        CREATE TABLE IF NOT EXISTS [AiProjectChats] (
            [ChatId],
            [ProjectReference],
            [UserReference],
            [IsPinned] INTEGER,
            [ModifiedUtc],
            [ProtectedTitle],
            [CreatedUtc],
            PRIMARY KEY ([ChatId]));
        CREATE TABLE IF NOT EXISTS [AiProjectGlossary] (
            [ModifiedUtc],
            [EntryId],
            [Revision] NUMERIC,
            [ProtectedPayload],
            [CreatedUtc],
            [ModifiedBy],
            PRIMARY KEY ([EntryId]));
        CREATE TABLE IF NOT EXISTS [AiProtectedSecrets] (
            [ProtectedValue],
            [SecretReference],
            [ModifiedUtc],
            [CreatedUtc],
            PRIMARY KEY ([SecretReference]));
        CREATE TABLE IF NOT EXISTS [AiProviderConnections] (
            [IsDeleted] INTEGER,
            [DisplayName],
            [ConnectionId],
            [ProviderKind],
            [DataZone],
            [BaseUrl],
            [DataGovernanceJson],
            [InternalNotes],
            [DocumentationUrl],
            [SecretSourceKind],
            [SecretReference],
            [LastProbeSucceeded] INTEGER,
            [LastProbeMessage],
            [LastProbeUtc],
            [ModifiedUtc],
            [CreatedUtc],
            PRIMARY KEY ([ConnectionId]));
        CREATE TABLE IF NOT EXISTS [AiProviderProfileBindings] (
            [ProfileId],
            [ConnectionId],
            [TemplateKey],
            [ModifiedUtc],
            [CreatedUtc],
            PRIMARY KEY ([ProfileId]));
        CREATE TABLE IF NOT EXISTS [AiProviderProfiles] (
            [ProfileId],
            [DisplayName],
            [ProviderKind],
            [DataZone],
            [IsEnabled] INTEGER,
            [IsTestOnly] INTEGER,
            [IsDeleted] INTEGER,
            [BaseUrl],
            [ModelId],
            [OpenAiApiMode],
            [OpenRouterOptionsJson],
            [DataGovernanceJson],
            [FallbackModelIdsJson],
            [CapabilitiesJson],
            [SecretSourceKind] INTEGER,
            [SecretReference],
            [ConfigurationVersion],
            [ModifiedUtc],
            [CreatedUtc],
            PRIMARY KEY ([ProfileId]));
        CREATE TABLE IF NOT EXISTS [AiQualityFlightSnapshots] (
            [LensId],
            [ProjectReference],
            [UserReference],
            [CapturedUtc],
            [SnapshotId],
            [TriggerInstanceKeyHash],
            [DefinitionVersionId],
            [ProtectedSnapshot],
            PRIMARY KEY ([SnapshotId]));
        CREATE TABLE IF NOT EXISTS [AiQualityLensSnapshots] (
            [ProjectReference],
            [UserReference],
            [LensId],
            [SnapshotId],
            [DefinitionVersionId],
            [ProtectedSnapshot],
            [EvaluatedUtc],
            PRIMARY KEY ([SnapshotId]));
        CREATE TABLE IF NOT EXISTS [AiQualityLenses] (
            [ProjectReference],
            [OwnerUserReference],
            [Visibility],
            [ModifiedUtc],
            [LensId],
            [VersionId],
            [ProtectedDefinition],
            [CreatedUtc],
            PRIMARY KEY ([LensId]));
        CREATE TABLE IF NOT EXISTS [AiRequirementMaintenanceBaselines] (
            [ProjectReference],
            [UserReference],
            [RequirementId] INTEGER,
            [BaselineId],
            [Revision] NUMERIC,
            [ProtectedSnapshot],
            [CreatedUtc],
            [ModifiedUtc],
            PRIMARY KEY ([BaselineId]));
        CREATE TABLE IF NOT EXISTS [AiRequirementMaintenanceDecisions] (
            [DecisionId],
            [BaselineId],
            [BaselineRevision] NUMERIC,
            [ProjectReference],
            [UserReference],
            [RequirementId] INTEGER,
            [TestCaseId],
            [Decision],
            [ProtectedPayload],
            [CreatedUtc],
            PRIMARY KEY ([DecisionId]));
        CREATE TABLE IF NOT EXISTS [AiRequirementReviewFeedback] (
            [FeedbackId],
            [ExecutionId],
            [ProjectReference],
            [UserReference],
            [FindingId],
            [Decision],
            [ProtectedPayload],
            [CreatedUtc],
            PRIMARY KEY ([FeedbackId]));
        CREATE TABLE IF NOT EXISTS [AiRequirementReviewRuns] (
            [ExecutionId],
            [ProjectReference],
            [UserReference],
            [RequirementId] INTEGER,
            [ProtectedBinding],
            [CreatedUtc],
            PRIMARY KEY ([ExecutionId]));
        CREATE TABLE IF NOT EXISTS [AiRequirementTestGenerationRuns] (
            [ExecutionId],
            [ProjectReference],
            [UserReference],
            [RequirementId] INTEGER,
            [ProtectedBinding],
            [CreatedUtc],
            PRIMARY KEY ([ExecutionId]));
        CREATE TABLE IF NOT EXISTS [AiSetupTemplates] (
            [IsDeleted] INTEGER,
            [IsEnabled] INTEGER,
            [DisplayName],
            [TemplateId],
            [ProviderKind],
            [Description],
            [DocumentationUrl],
            [ModelId],
            [SelectionStrategy],
            [RequireZeroDataRetention] INTEGER,
            [DataCollectionMode],
            [AllowProviderFallbacks] INTEGER,
            [RequireParameters] INTEGER,
            [ProviderOrderText],
            [AllowedProvidersText] INTEGER,
            [ModifiedUtc],
            [CreatedUtc],
            PRIMARY KEY ([TemplateId]));
        CREATE TABLE IF NOT EXISTS [AiTestCaseReviewFeedback] (
            [FeedbackId],
            [ExecutionId],
            [ProjectReference],
            [UserReference],
            [FindingId],
            [Decision],
            [ProtectedPayload],
            [CreatedUtc],
            PRIMARY KEY ([FeedbackId]));
        CREATE TABLE IF NOT EXISTS [AiTestCaseReviewRuns] (
            [ExecutionId],
            [ProjectReference],
            [UserReference],
            [TestCaseId],
            [ProtectedBinding],
            [CreatedUtc],
            PRIMARY KEY ([ExecutionId]));
        CREATE TABLE IF NOT EXISTS [AiTestDesignRuns] (
            [ExecutionId],
            [ProjectReference],
            [UserReference],
            [TestCaseId],
            [ProtectedBinding],
            [CreatedUtc],
            PRIMARY KEY ([ExecutionId]));
        CREATE TABLE IF NOT EXISTS [CiArtifacts] (
            [Payload],
            [ExpiresUtc],
            [ID],
            [PreviewToken],
            PRIMARY KEY ([ID]));
        CREATE TABLE IF NOT EXISTS [CiConnections] (
            [Revision] NUMERIC,
            [Payload],
            [ID],
            PRIMARY KEY ([ID]));
        CREATE TABLE IF NOT EXISTS [CiOperations] (
            [Payload],
            [ID],
            [State],
            PRIMARY KEY ([ID]));
        CREATE TABLE IF NOT EXISTS [GuestTesterInvitationSlots] (
            [ExpiresUtc],
            [Revoked] INTEGER,
            [PendingUntilUtc],
            [ProjectId],
            [InvitationId],
            PRIMARY KEY ([InvitationId]));
        CREATE TABLE IF NOT EXISTS [NotificationDigestPreferences] (
            [Culture],
            [ProjectId],
            [UserId],
            PRIMARY KEY ([ProjectId], [UserId]));
        CREATE TABLE IF NOT EXISTS [NotificationDigestQueue] (
            [ProjectId],
            [UserId],
            [RecipientId],
            [Kind],
            [ActorId],
            [TargetKind],
            [TargetId],
            [TargetUniqueId] TEXT,
            [CreatedUtc],
            [DetailId] TEXT,
            [Id] INTEGER PRIMARY KEY AUTOINCREMENT);
        INSERT OR IGNORE INTO [AiExecutionAdmissionLock] ([LockId], [LockMarker]) VALUES (1, 0);
        INSERT OR IGNORE INTO [AiDemoBudgetLock] ([LockId], [LockMarker]) VALUES (1, 0);
        """;
}
