/*
 * Provides the admin-side operations for AI features. These cover installation-wide access
 * defaults and login rules, scenario-to-profile assignments, the feature switches, and the
 * built-in evaluation suite with its reviewer ratings. Each public method that changes state
 * validates its input, writes through one of the injected stores and then calls WriteAuditAsync,
 * so an audit event is written only after the store call returned without throwing. Access
 * settings and rules are always addressed under the Installation scope with the fixed reference
 * "$installation". A rating is linked to a stored run by its run id and is accepted only when the
 * run's gate passed and its suite and rubric versions still match the manifest rebuilt at rating
 * time. The private mappers turn stored profiles, assignments, audit events and runs into admin
 * view models.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Administration;

public sealed partial class AiAdminService
{
    private readonly RuntimeWebMain.AI.IAiProfileStore profileStore;
    /// <summary>
    /// Consulted by SaveAssignmentAsync to confirm that the chosen profile exists; the profile list
    /// shown in edit forms comes from profileStore instead.
    /// </summary>
    private readonly SybeNix.WebMvcApplication.Code.AI.Persistence.IAiProfileAdministrationStore profileAdministrationStore;
    /// <summary>
    /// Only GetSecretStatusAsync uses this store, and only for secrets kept in the protected
    /// database.
    /// </summary>
    private readonly SybeNix.WebMvcApplication.Code.AI.Secrets.IAiProtectedSecretAdministrationStore protectedSecretStore;
    private readonly IAiFeatureSettingsStore featureSettingsStore;
    /// <summary>
    /// The single sink behind WriteAuditAsync; every audit event written by this class goes through
    /// it.
    /// </summary>
    private readonly SybeNix.WebMvcApplication.Code.AI.Persistence.IAiAuditStore auditStore;
    private readonly SybeNix.WebMvcApplication.Code.AI.Governance.IAiGovernanceStore governanceStore;
    private readonly SybeNix.WebMvcApplication.Code.AI.Governance.IAiScenarioAssignmentStore assignmentStore;
    private readonly SybeNix.WebMvcApplication.Code.AI.Reporting.IAiExecutionReportingStore reportingStore;
    private readonly SybeNix.WebMvcApplication.Code.AI.Access.IAiAccessStore accessStore;
    private readonly SybeNix.WebMvcApplication.Code.AI.Evaluation.IAiEvaluationReportStore evaluationReportStore;
    private readonly SybeNix.WebMvcApplication.Code.AI.Feedback.IAiFeedbackStore feedbackStore;
    private readonly SybeNix.WebMvcApplication.Code.AI.Feedback.IAiEvaluationCandidateStore evaluationCandidateStore;
    /// <summary>
    /// Built both when a run starts and when a run is rated, so the rating check compares the
    /// stored run against the manifest as it is at that moment.
    /// </summary>
    private readonly SybeNix.WebMvcApplication.Code.AI.Feedback.AiFeedbackEvaluationSuiteBuilder feedbackEvaluationSuiteBuilder;
    private readonly AiProfileProbeService probeService;
    private readonly IAiProviderCatalog providerCatalog;
    private readonly IAiProviderSetupStore providerSetupStore;
    private readonly SybeNix.WebMvcApplication.Code.AI.Providers.Discovery.IAiProviderDiscoveryClient providerDiscoveryClient;
    private readonly Microsoft.Extensions.Hosting.IHostEnvironment hostEnvironment;
    /// <summary>
    /// Holds the project-actions switch, which StoreSettingsAsync sets separately from the
    /// AiSettings snapshot.
    /// </summary>
    private readonly SybeNix.WebMvcApplication.Code.AI.Actions.AiProjectActionFeatureSettingsService projectActionFeatureSettings;
    /// <summary>
    /// Optional: the constructor defaults it to null when no logger is supplied.
    /// </summary>
    private readonly Microsoft.Extensions.Logging.ILogger<AiAdminService>? logger;

    public async Task StoreGlobalAccessSettingsAsync(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiAccessScopeEditModel model,
        string actor,
        CancellationToken cancellationToken)
    {
        // A null model throws ArgumentNullException before anything is validated, stored or
        // audited.
        ArgumentNullException.ThrowIfNull(model);
        
        // Rejects any effect other than Allow or Deny, so an invalid default is neither saved nor
        // audited.
        EnsureGlobalDefault(model.DefaultEffect);
        // The scope record is stamped with the current UTC time.
        await this.accessStore.SaveScopeAsync(new SybeNix.WebMvcApplication.Code.AI.Access.AiAccessScopeSettings(SybeNix.WebMvcApplication.Code.AI.Access.AiAccessScopeKind.Installation, "$installation", true, model.DefaultEffect, DateTime.UtcNow), cancellationToken);
        // No profile id is recorded because the setting applies to the whole installation; the
        // effect is logged by its enum name.
        await this.WriteAuditAsync("ai-access-global-settings-updated", null, actor, new Dictionary<string, string> { ["defaultEffect"] = model.DefaultEffect.ToString() }, cancellationToken);
    }

    public async Task SaveGlobalAccessRuleAsync(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiAccessRuleEditModel model,
        string actor,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(model);
        
        EnsureRuleEffect(model.Effect);
        // The login name is normalized by the store's own static helper, so the saved rule and the
        // audit's subjectReference carry the same form of the name.
        var loginName = SybeNix.WebMvcApplication.Code.AI.Access.SqlCeAiAccessStore.NormalizeSubject(SybeNix.WebMvcApplication.Code.AI.Access.AiAccessSubjectKind.LoginName, model.LoginName);
        var now = DateTime.UtcNow;
        
        // A RuleId of Guid.Empty marks a new rule and gets a fresh GUID; any other id is passed
        // through so the upsert targets that rule. Both timestamps receive the same now value.
        await this.accessStore.UpsertRuleAsync(new SybeNix.WebMvcApplication.Code.AI.Access.AiAccessRule(model.RuleId == Guid.Empty ? Guid.NewGuid() : model.RuleId, SybeNix.WebMvcApplication.Code.AI.Access.AiAccessScopeKind.Installation, "$installation", SybeNix.WebMvcApplication.Code.AI.Access.AiAccessSubjectKind.LoginName, loginName, model.Effect, now, now), cancellationToken);
        // The audit records the normalized login name, not the raw form input.
        await this.WriteAuditAsync("ai-access-global-rule-saved", null, actor, new Dictionary<string, string>
        {
            ["subjectKind"] = SybeNix.WebMvcApplication.Code.AI.Access.AiAccessSubjectKind.LoginName.ToString(),
            ["subjectReference"] = loginName,
            ["effect"] = model.Effect.ToString()
        }, cancellationToken);
    }

    public async Task DeleteGlobalAccessRuleAsync(Guid ruleId, string actor, CancellationToken cancellationToken)
    {
        // The rule is looked up first so that the audit can still name its subject after deletion.
        // Only installation-scope rules are searched, so an id belonging to another scope is
        // treated as not found.
        var existingRules = await this.accessStore.ListRulesAsync(SybeNix.WebMvcApplication.Code.AI.Access.AiAccessScopeKind.Installation, "$installation", cancellationToken);
        var existing = existingRules.FirstOrDefault(rule => rule.RuleId == ruleId);
        
        // An unknown id returns silently: no delete call is made and no audit event is written.
        if (existing is null)
        {
            return;
        }
        
        await this.accessStore.DeleteRuleAsync(ruleId, SybeNix.WebMvcApplication.Code.AI.Access.AiAccessScopeKind.Installation, "$installation", cancellationToken);
        await this.WriteAuditAsync("ai-access-global-rule-deleted", null, actor, new Dictionary<string, string>
        {
            ["subjectKind"] = existing.SubjectKind.ToString(),
            ["subjectReference"] = existing.SubjectReference
        }, cancellationToken);
    }

    /// <summary>
    /// Only Allow and Deny pass this check. Any other value, including an undefined number cast to
    /// the enum, throws ArgumentException with the default-specific message.
    /// </summary>
    private static void EnsureGlobalDefault(SybeNix.WebMvcApplication.Code.AI.Access.AiAccessEffect effect)
    {
        if (effect is not (SybeNix.WebMvcApplication.Code.AI.Access.AiAccessEffect.Allow or SybeNix.WebMvcApplication.Code.AI.Access.AiAccessEffect.Deny))
        {
            throw new ArgumentException("Der globale Standardzugriff muss zulassen oder sperren.");
        }
    }

    /// <summary>
    /// Applies the same Allow-or-Deny check as EnsureGlobalDefault, but throws with a rule-specific
    /// message.
    /// </summary>
    private static void EnsureRuleEffect(SybeNix.WebMvcApplication.Code.AI.Access.AiAccessEffect effect)
    {
        if (effect is not (SybeNix.WebMvcApplication.Code.AI.Access.AiAccessEffect.Allow or SybeNix.WebMvcApplication.Code.AI.Access.AiAccessEffect.Deny))
        {
            throw new ArgumentException("Eine KI-Zugriffsregel muss zulassen oder sperren.");
        }
    }

    /// <summary>
    /// Loads the profile list first, because both the blank form and the filled form need it for
    /// profile selection.
    /// </summary>
    public async Task<SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiScenarioAssignmentEditViewModel> GetAssignmentEditModelAsync(
        Guid? assignmentId,
        CancellationToken cancellationToken)
    {
        var profiles = await this.GetProfileListItemsAsync(cancellationToken);
        
        // A null or empty id yields a blank model for creating a new assignment; only Profiles is
        // filled, and every other property keeps its default.
        if (assignmentId is null || assignmentId.Value == Guid.Empty)
        {
            return new SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiScenarioAssignmentEditViewModel { Profiles = profiles };
        }

        // A non-empty id that the store cannot find throws KeyNotFoundException instead of
        // silently returning a blank form.
        var assignment = await assignmentStore.GetAsync(assignmentId.Value, cancellationToken)
            ?? throw new KeyNotFoundException("Die KI-Szenariozuweisung wurde nicht gefunden.");
        
        return new SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiScenarioAssignmentEditViewModel
        {
            AssignmentId = assignment.AssignmentId,
            ScopeKind = assignment.ScopeKind,
            ProjectReference = assignment.ProjectReference,
            ScenarioId = assignment.ScenarioId,
            ProfileId = assignment.ProfileId,
            IsEnabled = assignment.IsEnabled,
            MaximumSensitivity = assignment.MaximumSensitivity,
            Profiles = profiles
        };
    }

    public async Task SaveAssignmentAsync(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiScenarioAssignmentEditViewModel model,
        string actor,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(model);
        
        // Verifies the referenced profile through the administration store. A missing profile
        // throws ArgumentException, and nothing is saved or audited.
        var profile = await this.profileAdministrationStore.GetStoredAsync(model.ProfileId, cancellationToken);
        
        if (profile is null)
        {
            throw new ArgumentException("Das ausgewählte KI-Providerprofil wurde nicht gefunden.");
        }

        var assignment = new SybeNix.WebMvcApplication.Code.AI.Governance.AiScenarioAssignment
        {
            AssignmentId = model.AssignmentId,
            ScopeKind = model.ScopeKind,
            ProjectReference = model.ScopeKind == SybeNix.WebMvcApplication.Code.AI.Governance.AiAssignmentScopeKind.Installation ? null : model.ProjectReference,
            ScenarioId = model.ScenarioId,
            ProfileId = model.ProfileId,
            IsEnabled = model.IsEnabled,
            MaximumSensitivity = model.MaximumSensitivity
        };
        
        await this.assignmentStore.UpsertAsync(assignment, cancellationToken);
        // The audit carries the assignment's profile id. A null project reference is written as an
        // empty string because metadata values are non-null strings.
        await this.WriteAuditAsync("scenario-assignment-saved", assignment.ProfileId, actor, new Dictionary<string, string>
        {
            ["scenarioId"] = assignment.ScenarioId,
            ["scopeKind"] = assignment.ScopeKind.ToString(),
            ["projectReference"] = assignment.ProjectReference ?? string.Empty
        }, cancellationToken);
    }

    /// <summary>
    /// No lookup precedes the delete. The audit is written once the store call returns and records
    /// the id in "N" format, which is 32 hex digits without hyphens.
    /// </summary>
    public async Task DeleteAssignmentAsync(Guid assignmentId, string actor, CancellationToken cancellationToken)
    {
        await this.assignmentStore.DeleteAsync(assignmentId, cancellationToken);
        await this.WriteAuditAsync("scenario-assignment-deleted", null, actor, new Dictionary<string, string> { ["assignmentId"] = assignmentId.ToString("N") }, cancellationToken);
    }

    /// <summary>
    /// Projects every profile from profileStore onto a list item and materializes the result with
    /// ToArray, so callers get a fixed list.
    /// </summary>
    private async Task<IReadOnlyList<SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProfileListItemViewModel>> GetProfileListItemsAsync(
        CancellationToken cancellationToken)
    {
        var profiles = await this.profileStore.ListAsync(cancellationToken);
        
        return profiles.Select(profile => new SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiProfileListItemViewModel
        {
            ProfileId = profile.ProfileId,
            DisplayName = profile.DisplayName,
            ProviderKind = profile.ProviderKind,
            DataZone = profile.DataZone,
            ModelId = profile.ModelId,
            IsEnabled = profile.IsEnabled
        }).ToArray();
    }

    /// <summary>
    /// Copies the same seven fields as the edit model, without the profile list.
    /// </summary>
    private static SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiScenarioAssignmentViewModel ToAssignmentViewModel(
        SybeNix.WebMvcApplication.Code.AI.Governance.AiScenarioAssignment assignment)
    {
        return new SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiScenarioAssignmentViewModel
        {
            AssignmentId = assignment.AssignmentId,
            ScopeKind = assignment.ScopeKind,
            ProjectReference = assignment.ProjectReference,
            ScenarioId = assignment.ScenarioId,
            ProfileId = assignment.ProfileId,
            IsEnabled = assignment.IsEnabled,
            MaximumSensitivity = assignment.MaximumSensitivity
        };
    }

    /// <summary>
    /// Returns the store's task unawaited, so every caller awaits it. A null metadata dictionary is
    /// replaced by an empty one, and actor is stored as given without normalization.
    /// </summary>
    private Task WriteAuditAsync(
        string eventKind,
        string? profileId,
        string actor,
        IReadOnlyDictionary<string, string> metadata,
        CancellationToken cancellationToken)
    {
        return this.auditStore.WriteAsync(new SybeNix.WebMvcApplication.Code.AI.Persistence.AiAuditEvent
        {
            EventKind = eventKind,
            ProfileId = profileId,
            UserReference = actor,
            Metadata = metadata ?? new Dictionary<string, string>()
        }, cancellationToken);
    }

    /// <summary>
    /// Only assigns the injected dependencies; logger is the only optional parameter.
    /// </summary>
    public AiAdminService(
        RuntimeWebMain.AI.IAiProfileStore profileStore,
        SybeNix.WebMvcApplication.Code.AI.Persistence.IAiProfileAdministrationStore profileAdministrationStore,
        SybeNix.WebMvcApplication.Code.AI.Secrets.IAiProtectedSecretAdministrationStore protectedSecretStore,
        IAiFeatureSettingsStore featureSettingsStore,
        SybeNix.WebMvcApplication.Code.AI.Persistence.IAiAuditStore auditStore,
        SybeNix.WebMvcApplication.Code.AI.Governance.IAiGovernanceStore governanceStore,
        SybeNix.WebMvcApplication.Code.AI.Governance.IAiScenarioAssignmentStore assignmentStore,
        SybeNix.WebMvcApplication.Code.AI.Reporting.IAiExecutionReportingStore reportingStore,
        SybeNix.WebMvcApplication.Code.AI.Access.IAiAccessStore accessStore,
        SybeNix.WebMvcApplication.Code.AI.Evaluation.IAiEvaluationReportStore evaluationReportStore,
        SybeNix.WebMvcApplication.Code.AI.Feedback.IAiFeedbackStore feedbackStore,
        SybeNix.WebMvcApplication.Code.AI.Feedback.IAiEvaluationCandidateStore evaluationCandidateStore,
        SybeNix.WebMvcApplication.Code.AI.Feedback.AiFeedbackEvaluationSuiteBuilder feedbackEvaluationSuiteBuilder,
        AiProfileProbeService probeService,
        IAiProviderCatalog providerCatalog,
        IAiProviderSetupStore providerSetupStore,
        SybeNix.WebMvcApplication.Code.AI.Providers.Discovery.IAiProviderDiscoveryClient providerDiscoveryClient,
        Microsoft.Extensions.Hosting.IHostEnvironment hostEnvironment,
        SybeNix.WebMvcApplication.Code.AI.Actions.AiProjectActionFeatureSettingsService projectActionFeatureSettings,
        Microsoft.Extensions.Logging.ILogger<AiAdminService>? logger = null)
    {
        this.profileStore = profileStore;
        this.profileAdministrationStore = profileAdministrationStore;
        this.protectedSecretStore = protectedSecretStore;
        this.featureSettingsStore = featureSettingsStore;
        this.auditStore = auditStore;
        this.governanceStore = governanceStore;
        this.assignmentStore = assignmentStore;
        this.reportingStore = reportingStore;
        this.accessStore = accessStore;
        this.evaluationReportStore = evaluationReportStore;
        this.feedbackStore = feedbackStore;
        this.evaluationCandidateStore = evaluationCandidateStore;
        this.feedbackEvaluationSuiteBuilder = feedbackEvaluationSuiteBuilder;
        this.probeService = probeService;
        this.providerCatalog = providerCatalog;
        this.providerSetupStore = providerSetupStore;
        this.providerDiscoveryClient = providerDiscoveryClient;
        this.hostEnvironment = hostEnvironment;
        this.projectActionFeatureSettings = projectActionFeatureSettings;
        this.logger = logger;
    }

    public async Task StoreSettingsAsync(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiFeatureSettingsEditModel model,
        RuntimeWebMain.Services.IAiSettings runtimeSettings,
        string actor,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(model);
        
        // The snapshot carries four of the five flags; ProjectActionsEnabled is stored through a
        // separate service.
        var snapshot = new RuntimeWebMain.Services.AiSettings
        {
            Enabled = model.Enabled,
            ExternalEgressEnabled = model.ExternalEgressEnabled,
            ContentLoggingEnabled = model.ContentLoggingEnabled,
            PerRequestProfileOverrideEnabled = model.PerRequestProfileOverrideEnabled
        };
        
        // Both stores are called synchronously before the audit, so if either throws, no audit
        // event is written.
        this.featureSettingsStore.Store(snapshot, runtimeSettings);
        this.projectActionFeatureSettings.SetGlobalEnabled(model.ProjectActionsEnabled);
        // Each flag is logged as bool.ToString(), for example "True" or "False".
        await this.WriteAuditAsync("settings-updated", null, actor, new Dictionary<string, string>
        {
            ["enabled"] = model.Enabled.ToString(),
            ["externalEgressEnabled"] = model.ExternalEgressEnabled.ToString(),
            ["contentLoggingEnabled"] = model.ContentLoggingEnabled.ToString(),
            ["perRequestProfileOverrideEnabled"] = model.PerRequestProfileOverrideEnabled.ToString(),
            ["projectActionsEnabled"] = model.ProjectActionsEnabled.ToString()
        }, cancellationToken);
    }

    private async Task<string> GetSecretStatusAsync(
        RuntimeWebMain.AI.AiProviderProfile profile,
        CancellationToken cancellationToken)
    {
        // A missing reference or the None source kind is reported without any store call.
        if (profile.SecretReference is null || profile.SecretReference.SourceKind == RuntimeWebMain.AI.AiSecretSourceKind.None)
        {
            return "Ohne Secret";
        }

        // Any source other than the protected database is reported as configured without checking
        // whether the reference resolves.
        if (profile.SecretReference.SourceKind != RuntimeWebMain.AI.AiSecretSourceKind.ProtectedDatabase)
        {
            return "Referenz konfiguriert";
        }

        // Only ProtectedDatabase references reach the store; the status then depends on whether
        // the secret exists.
        var exists = await this.protectedSecretStore.ExistsAsync(profile.SecretReference.Reference, cancellationToken);
        return exists ? "Secret gesetzt" : "Secret fehlt";
    }

    private static string CreateDataGovernanceStatus(RuntimeWebMain.AI.AiProviderProfile profile)
    {
        string status;
        
        // The Internal zone is labeled "Intern" regardless of its governance data; every other
        // zone is labeled according to DataGovernance.IsComplete.
        switch (profile.DataZone)
        {
            case SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiDataZone.Internal:
                status = "Intern";
                break;

            default:
                status = profile.DataGovernance.IsComplete ? "Dokumentiert" : "Unvollständig";
                break;
        }

        return status;
    }

    private static SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiAuditEventViewModel ToAuditViewModel(
        SybeNix.WebMvcApplication.Code.AI.Persistence.AiAuditEvent item)
    {
        // Metadata is flattened into one string. For example, {enabled: True, scenarioId: x}
        // becomes "enabled=True, scenarioId=x".
        return new SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiAuditEventViewModel
        {
            TimeStampUtc = item.TimeStampUtc,
            EventKind = item.EventKind,
            ProfileId = item.ProfileId,
            UserReference = item.UserReference,
            Metadata = string.Join(", ", item.Metadata.Select(pair => pair.Key + "=" + pair.Value))
        };
    }

    public async Task<Guid> RunBuiltInEvaluationAsync(string actor, CancellationToken cancellationToken)
    {
        // Captured before the suite is built, so StartedUtc includes build time; the completion
        // time passed to the gate evaluator is taken after all cases have run.
        var startedUtc = DateTime.UtcNow;
        // The manifest and the cases both come from the same build, so the stored versions match
        // the cases that were actually run.
        var built = await this.feedbackEvaluationSuiteBuilder.BuildAsync(cancellationToken);
        var manifest = built.Manifest;
        var cases = built.Cases;
        var subject = new RuntimeWebMain.AI.Evaluation.ProjectKnowledgeEvaluationSubject();
        // A new runner and a new subject are created for each call, so no state carries over
        // between runs.
        var caseResults = await new RuntimeWebMain.AI.Evaluation.AiEvaluationRunner().RunAsync(cases, subject, cancellationToken);
        // The gate status is decided against the suite's gate policy, using the suite id and
        // version from the manifest.
        var report = new RuntimeWebMain.AI.Evaluation.AiEvaluationGateEvaluator().Evaluate(
            manifest.SuiteId,
            manifest.SuiteVersion,
            caseResults,
            RuntimeWebMain.AI.Evaluation.ProjectKnowledgeEvaluationSuite.CreateGatePolicy(),
            DateTime.UtcNow);
        // StartedBy holds the normalized actor, while the audit event below receives the raw actor
        // string.
        var run = new SybeNix.WebMvcApplication.Code.AI.Evaluation.AiEvaluationStoredRun
        {
            RunId = Guid.NewGuid(),
            ManifestVersion = manifest.ManifestVersion,
            RubricVersion = manifest.Rubric.RubricVersion,
            StartedUtc = startedUtc,
            StartedBy = NormalizeActor(actor),
            Report = report
        };
        // The run is saved before it is audited. caseCount uses the invariant culture so the
        // number's text does not depend on server locale.
        await this.evaluationReportStore.SaveRunAsync(run, cancellationToken);
        await this.WriteAuditAsync("evaluation-run-completed", null, actor, new Dictionary<string, string>
        {
            ["runId"] = run.RunId.ToString("D"),
            ["suiteId"] = report.SuiteId,
            ["suiteVersion"] = report.SuiteVersion,
            ["gateStatus"] = report.GateStatus.ToString(),
            ["caseCount"] = report.Cases.Count.ToString(System.Globalization.CultureInfo.InvariantCulture)
        }, cancellationToken);
        // Returns the id under which the run was saved; RateEvaluationAsync later expects it as
        // model.RunId.
        return run.RunId;
    }

    public async Task RateEvaluationAsync(
        SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiEvaluationRatingEditModel model,
        string actor,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(model);
        
        // The manifest is rebuilt now rather than read from the run, so a run made under an older
        // suite can be detected.
        var suiteManifest = (await this.feedbackEvaluationSuiteBuilder.BuildAsync(cancellationToken)).Manifest;
        var run = await this.evaluationReportStore.GetRunAsync(model.RunId, cancellationToken)
            ?? throw new KeyNotFoundException("Der Evaluationslauf wurde nicht gefunden.");
        
        // Only runs whose technical gate Passed can receive a rating; any other status throws
        // InvalidOperationException.
        if (run.Report.GateStatus != RuntimeWebMain.AI.Evaluation.AiEvaluationGateStatus.Passed)
        {
            throw new InvalidOperationException("Ein technisch blockierter Lauf kann nicht fachlich freigegeben werden.");
        }
        
        // Ordinal comparison of both versions. For example, a run stored with rubric "2" throws
        // when the current rubric is "3", even if the suite version still matches.
        if (!string.Equals(run.RubricVersion, suiteManifest.Rubric.RubricVersion, StringComparison.Ordinal)
            || !string.Equals(run.Report.SuiteVersion, suiteManifest.SuiteVersion, StringComparison.Ordinal))
        {
            throw new InvalidOperationException("Der Lauf verwendet nicht mehr die aktuelle Evaluationsrubrik.");
        }

        // Each Scores entry becomes a dimension score from its key and value, and the scores are
        // evaluated against the current rubric.
        var scores = model.Scores.Select(item => new RuntimeWebMain.AI.Evaluation.AiEvaluationDimensionScore(item.Key, item.Value)).ToArray();
        var result = new RuntimeWebMain.AI.Evaluation.AiEvaluationRubricEvaluator().Evaluate(suiteManifest.Rubric, scores);
        var normalizedReviewer = NormalizeActor(actor);
        
        // Each call creates a new RatingId, so rating the same run again produces another rating
        // record.
        await this.evaluationReportStore.SaveRatingAsync(new SybeNix.WebMvcApplication.Code.AI.Evaluation.AiEvaluationStoredRating
        {
            RatingId = Guid.NewGuid(),
            RunId = run.RunId,
            ReviewerReference = normalizedReviewer,
            RatedUtc = DateTime.UtcNow,
            Result = result
        }, cancellationToken);
        // The logged gateStatus is the rubric result's, which is separate from the run's technical
        // gate checked above.
        await this.WriteAuditAsync("evaluation-rating-saved", null, actor, new Dictionary<string, string>
        {
            ["runId"] = run.RunId.ToString("D"),
            ["rubricVersion"] = result.RubricVersion,
            ["gateStatus"] = result.GateStatus.ToString()
        }, cancellationToken);
    }

    /// <summary>
    /// A null, empty or whitespace actor becomes "admin"; otherwise it is trimmed, so " alice "
    /// becomes "alice".
    /// </summary>
    private static string NormalizeActor(string? actor) => string.IsNullOrWhiteSpace(actor) ? "admin" : actor.Trim();

    /// <summary>
    /// Most fields are copied straight from the stored report; PassedCaseCount is computed by
    /// counting the cases whose Passed flag is true.
    /// </summary>
    private static SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiEvaluationRunViewModel ToEvaluationRunViewModel(
        SybeNix.WebMvcApplication.Code.AI.Evaluation.AiEvaluationStoredRun run)
    {
        return new SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminAiEvaluationRunViewModel
        {
            RunId = run.RunId,
            SuiteId = run.Report.SuiteId,
            SuiteVersion = run.Report.SuiteVersion,
            ManifestVersion = run.ManifestVersion,
            RubricVersion = run.RubricVersion,
            StartedUtc = run.StartedUtc,
            CompletedUtc = run.Report.CompletedUtc,
            StartedBy = run.StartedBy,
            GateStatus = run.Report.GateStatus,
            CaseCount = run.Report.Cases.Count,
            PassedCaseCount = run.Report.Cases.Count(item => item.Passed),
            PassRate = run.Report.PassRate,
            CriticalFailureCount = run.Report.CriticalFailureCount,
            AverageDuration = run.Report.AverageDuration,
            KnownCost = run.Report.KnownCost,
            UnknownCostCaseCount = run.Report.UnknownCostCaseCount,
            GateFailures = run.Report.GateFailures,
            Cases = run.Report.Cases
        };
    }
}
