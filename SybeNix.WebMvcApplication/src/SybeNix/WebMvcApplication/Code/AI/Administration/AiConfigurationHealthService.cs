/*
 * Builds a health report for the AI provider configuration and can apply a narrow set of automatic
 * repairs to scenario assignments. InspectAsync loads the feature settings, profiles and
 * assignments, works out the health of each profile, then walks each standard provider scenario to
 * choose the assignment it would use, judge whether it is ready and offer a repair where one is
 * possible. It also hashes the inspected state into a fingerprint. ApplySafeRepairsAsync inspects
 * again and acts only if the caller's fingerprint still matches. It then checks every repair
 * against one assignment snapshot, applies the repairs in turn while keeping undo data, writes an
 * audit event, and undoes the applied steps in reverse order if anything throws.
 */
using RuntimeWebMain.AI;
using RuntimeWebMain.Services;
using System.Security.Cryptography;
using System.Text;
using SybeNix.WebMvcApplication.Code.AI.Governance;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.AI.Secrets;

namespace SybeNix.WebMvcApplication.Code.AI.Administration;

public sealed class AiConfigurationHealthService
{
    /// <summary>
    /// These stores are the only source of state; the service keeps no cache, so each inspection
    /// reads them fresh.
    /// </summary>
    private readonly IAiProfileStore profileStore;
    private readonly IAiProtectedSecretAdministrationStore protectedSecretStore;
    private readonly IAiFeatureSettingsStore featureSettingsStore;
    private readonly IAiScenarioAssignmentStore assignmentStore;
    private readonly IAiProviderSetupStore providerSetupStore;
    private readonly IAiAuditStore auditStore;

    public AiConfigurationHealthService(
        IAiProfileStore profileStore,
        IAiProtectedSecretAdministrationStore protectedSecretStore,
        IAiFeatureSettingsStore featureSettingsStore,
        IAiScenarioAssignmentStore assignmentStore,
        IAiProviderSetupStore providerSetupStore,
        IAiAuditStore auditStore)
    {
        this.profileStore = profileStore;
        this.protectedSecretStore = protectedSecretStore;
        this.featureSettingsStore = featureSettingsStore;
        this.assignmentStore = assignmentStore;
        this.providerSetupStore = providerSetupStore;
        this.auditStore = auditStore;
    }

    /// <summary>
    /// Global issues come first in the result, followed by scenario issues in catalog order. The
    /// projectReference only changes which assignments a scenario picks; it does not feed the
    /// fingerprint.
    /// </summary>
    public async Task<AiConfigurationHealthReport> InspectAsync(
        string projectReference,
        CancellationToken cancellationToken)
    {
        // Settings are loaded synchronously once, and the same snapshot feeds profile health,
        // scenario readiness and the fingerprint, so all three agree.
        var settings = this.featureSettingsStore.Load();
        var profiles = await this.profileStore.ListAsync(cancellationToken);
        var assignments = await this.assignmentStore.ListAsync(cancellationToken);
        var profileHealth = await InspectProfilesAsync(profiles, settings, cancellationToken);
        var issues = InspectGlobalIssues(settings, profileHealth);
        var scenarios = new List<AiConfigurationScenarioHealth>();
        var repairs = new List<AiConfigurationRepairAction>();

        foreach (var scenarioId in AiStandardScenarioCatalog.ProviderScenarioIds)
        {
            var scenarioHealth = InspectScenario(
                scenarioId,
                projectReference,
                settings,
                assignments,
                profileHealth,
                out var repair);
            scenarios.Add(scenarioHealth);
            // Scenario results of these four kinds are not added again, because
            // InspectGlobalIssues already reports them. AiDisabled is reported globally, and the
            // other three are reported per enabled profile. A scenario only reaches those checks
            // after it has confirmed that its profile is enabled.
            if (scenarioHealth.IssueKind is not null
                && scenarioHealth.IssueKind is not (AiConfigurationIssueKind.AiDisabled or AiConfigurationIssueKind.SecretMissing or AiConfigurationIssueKind.DataApprovalMissing or AiConfigurationIssueKind.ExternalEgressDisabled))
            {
                // Unlike a global issue, this one carries the scenario and project, so callers can
                // tell which scenario is blocked.
                issues.Add(new AiConfigurationIssue
                {
                    Kind = scenarioHealth.IssueKind.Value,
                    ScenarioId = scenarioHealth.ScenarioId,
                    ProfileId = scenarioHealth.ProfileId,
                    ProjectReference = scenarioHealth.ProjectReference
                });
            }

            if (repair is not null)
            {
                repairs.Add(repair);
            }
        }

        // The fingerprint covers the same state the repairs were derived from.
        // ApplySafeRepairsAsync compares it to detect changes made since the caller last looked.
        return new AiConfigurationHealthReport
        {
            Fingerprint = CreateFingerprint(settings, profiles, assignments, profileHealth),
            IsAiEnabled = settings.Enabled,
            IsExternalEgressEnabled = settings.ExternalEgressEnabled,
            ProjectReference = NormalizeOptional(projectReference),
            Profiles = profileHealth,
            Scenarios = scenarios,
            Issues = issues,
            Repairs = repairs
        };
    }

    /// <summary>
    /// Produces one health entry per profile, so each later lookup by profile id finds the data
    /// computed here.
    /// </summary>
    private async Task<IReadOnlyList<AiConfigurationProfileHealth>> InspectProfilesAsync(
        IReadOnlyList<AiProviderProfile> profiles,
        IAiSettings settings,
        CancellationToken cancellationToken)
    {
        var result = new List<AiConfigurationProfileHealth>(profiles.Count);
        // Case-insensitive ordering keeps the Profiles list stable regardless of the order the
        // store returns.
        foreach (var profile in profiles.OrderBy(item => item.ProfileId, StringComparer.OrdinalIgnoreCase))
        {
            var binding = await this.providerSetupStore.GetBindingAsync(profile.ProfileId, cancellationToken);
            // The connection is fetched only when a binding exists. Without one, both probe fields
            // stay null, and InspectGlobalIssues reports that as ProviderProbeMissing.
            var connection = binding is null
                ? null
                : await this.providerSetupStore.GetConnectionAsync(binding.ConnectionId, cancellationToken);
            result.Add(new AiConfigurationProfileHealth
            {
                ProfileId = profile.ProfileId,
                ConnectionId = binding?.ConnectionId,
                DisplayName = profile.DisplayName,
                ProviderKind = profile.ProviderKind,
                DataZone = profile.DataZone,
                IsEnabled = profile.IsEnabled,
                HasSecret = await HasSecretAsync(profile.SecretReference, cancellationToken),
                HasDataApproval = profile.DataZone == SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiDataZone.DeveloperMachine
                    || profile.DataGovernance.IsComplete,
                IsExternalTrafficAllowed = profile.DataZone == SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiDataZone.DeveloperMachine
                    || settings.ExternalEgressEnabled,
                LastProbeSucceeded = connection?.LastProbeSucceeded,
                LastProbeUtc = connection?.LastProbeUtc
            });
        }

        return result;
    }

    /// <summary>
    /// A null reference, or an unknown source kind, counts as no secret. An environment variable
    /// needs both a non-blank name and a non-blank value. A protected-store secret needs a
    /// non-blank key that the store reports as existing. NotRequired and Vault count as present
    /// without any lookup.
    /// </summary>
    private async Task<bool> HasSecretAsync(AiSecretReference? reference, CancellationToken cancellationToken)
    {
        if (reference is null)
        {
            return false;
        }

        return reference.SourceKind switch
        {
            AiSecretSourceKind.NotRequired => true,
            AiSecretSourceKind.EnvironmentVariable
                => !string.IsNullOrWhiteSpace(reference.Reference)
                    && !string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable(reference.Reference)),
            AiSecretSourceKind.ProtectedSecretStore
                => !string.IsNullOrWhiteSpace(reference.Reference)
                    && await this.protectedSecretStore.ExistsAsync(reference.Reference, cancellationToken),
            AiSecretSourceKind.Vault => true,
            _ => false
        };
    }

    /// <summary>
    /// Reports configuration problems that are not tied to a scenario. Profile-level checks run
    /// only for enabled profiles, so a disabled profile with no secret adds nothing.
    /// </summary>
    private static List<AiConfigurationIssue> InspectGlobalIssues(
        IAiSettings settings,
        IReadOnlyList<AiConfigurationProfileHealth> profiles)
    {
        var result = new List<AiConfigurationIssue>();
        if (!settings.Enabled)
        {
            result.Add(new AiConfigurationIssue { Kind = AiConfigurationIssueKind.AiDisabled });
        }

        // An empty profile list and a list where every profile is disabled both produce
        // NoEnabledProfile.
        var enabledProfiles = profiles.Where(item => item.IsEnabled).ToArray();
        if (enabledProfiles.Length == 0)
        {
            result.Add(new AiConfigurationIssue { Kind = AiConfigurationIssueKind.NoEnabledProfile });
        }

        foreach (var profile in enabledProfiles)
        {
            if (!profile.HasSecret)
            {
                result.Add(ProfileIssue(AiConfigurationIssueKind.SecretMissing, profile));
            }

            if (!profile.HasDataApproval)
            {
                result.Add(ProfileIssue(AiConfigurationIssueKind.DataApprovalMissing, profile));
            }

            if (!profile.IsExternalTrafficAllowed)
            {
                result.Add(ProfileIssue(AiConfigurationIssueKind.ExternalEgressDisabled, profile));
            }

            // LastProbeSucceeded has three states: null means never probed, false means the last
            // probe failed, and true adds no issue.
            if (profile.LastProbeSucceeded is null)
            {
                result.Add(ProfileIssue(AiConfigurationIssueKind.ProviderProbeMissing, profile));
            }

            if (profile.LastProbeSucceeded == false)
            {
                result.Add(ProfileIssue(AiConfigurationIssueKind.ProviderProbeFailed, profile));
            }
        }

        return result;

        // Profile issues carry only the kind and profile id, without a scenario.
        AiConfigurationIssue ProfileIssue(
            AiConfigurationIssueKind kind,
            AiConfigurationProfileHealth profile)
            => new()
            {
                Kind = kind,
                ProfileId = profile.ProfileId
            };
    }

    /// <summary>
    /// Turns blank or whitespace into null and otherwise trims, so "  p1 " becomes "p1".
    /// </summary>
    private static string NormalizeOptional(string? value)
        => string.IsNullOrWhiteSpace(value) ? null : value.Trim();

    /// <summary>
    /// Repairs only installation-level state, because the inspection runs without a project
    /// reference. The caller must pass the fingerprint from a report it has seen; a mismatch throws
    /// AiConfigurationHealthChangedException before anything is written.
    /// </summary>
    public async Task<AiConfigurationHealthReport> ApplySafeRepairsAsync(
        string expectedFingerprint,
        string actor,
        CancellationToken cancellationToken)
    {
        var before = await InspectAsync(projectReference: null, cancellationToken);
        // A null fingerprint is compared as empty bytes. FixedTimeEquals returns false when the
        // lengths differ, so a null or truncated value simply fails the check.
        var expected = Encoding.UTF8.GetBytes(expectedFingerprint ?? string.Empty);
        var actual = Encoding.UTF8.GetBytes(before.Fingerprint);
        if (!CryptographicOperations.FixedTimeEquals(actual, expected))
        {
            throw new AiConfigurationHealthChangedException();
        }

        // Every repair is checked before the first write, so a batch that is already stale fails
        // without leaving partial changes.
        await ValidateRepairsAsync(before.Repairs, cancellationToken);
        var applied = new List<AppliedRepair>();
        try
        {
            foreach (var repair in before.Repairs)
            {
                // Each result records how to undo its step, and is added only after the step
                // succeeds, so rollback touches only the changes that were actually made.
                applied.Add(await ApplyRepairAsync(repair, cancellationToken));
            }

            // The audit event is written inside the try block, so if the audit write fails, the
            // repairs already applied are rolled back as well. No event is written when there is
            // nothing to repair.
            if (before.Repairs.Count > 0)
            {
                await this.auditStore.WriteAsync(new AiAuditEvent
                {
                    EventKind = "ai-configuration-repaired",
                    UserReference = actor,
                    Metadata = new Dictionary<string, string>
                    {
                        ["actionCount"] = before.Repairs.Count.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        ["scenarios"] = string.Join(",", before.Repairs.Select(item => item.ScenarioId)),
                        ["targetProfiles"] = string.Join(",", before.Repairs
                            .Select(item => item.TargetProfileId)
                            .Distinct(StringComparer.OrdinalIgnoreCase))
                    }
                }, cancellationToken);
            }
        }
        catch (Exception repairException)
        {
            // If rollback fully succeeds, the original exception is rethrown unchanged. If
            // rollback fails, the repair exception and every rollback exception are wrapped
            // together in one AggregateException.
            var rollbackExceptions = await RollBackAsync(applied);
            if (rollbackExceptions.Count > 0)
            {
                throw new AggregateException(
                    "AI configuration repair failed and could not be rolled back completely.",
                    new[] { repairException }.Concat(rollbackExceptions));
            }

            throw;
        }

        // Returns a fresh inspection, so the caller gets the new fingerprint and sees which issues
        // remain.
        return await InspectAsync(projectReference: null, cancellationToken);
    }

    /// <summary>
    /// Checks the live store once more just before writing, because other writers may have changed
    /// it after ValidateRepairsAsync took its snapshot.
    /// </summary>
    private async Task<AppliedRepair> ApplyRepairAsync(
        AiConfigurationRepairAction repair,
        CancellationToken cancellationToken)
    {
        if (repair.Kind == AiConfigurationRepairKind.CreateInstallationAssignment)
        {
            var assignments = await this.assignmentStore.ListAsync(cancellationToken);
            // If any enabled installation assignment for this scenario now exists, creating
            // another would make the scenario ambiguous, so the repair is treated as stale.
            if (assignments.Any(item => item.IsEnabled
                && item.ScopeKind == AiAssignmentScopeKind.Installation
                && string.Equals(item.ScenarioId, repair.ScenarioId, StringComparison.OrdinalIgnoreCase)))
            {
                throw new AiConfigurationHealthChangedException();
            }

            // The id is generated here rather than by the store so rollback can delete exactly the
            // assignment this step created.
            var assignmentId = Guid.NewGuid();
            await this.assignmentStore.UpsertAsync(new AiScenarioAssignment
            {
                AssignmentId = assignmentId,
                ScopeKind = AiAssignmentScopeKind.Installation,
                ScenarioId = repair.ScenarioId,
                ProfileId = repair.TargetProfileId,
                IsEnabled = true,
                MaximumSensitivity = SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiSensitivity.Confidential
            }, cancellationToken);
            return new AppliedRepair(CreatedAssignmentId: assignmentId, PreviousAssignment: null);
        }

        // Reconnect path. The repair must name an assignment; without an id, current is null and
        // the repair is rejected.
        var current = repair.AssignmentId is null
            ? null
            : await this.assignmentStore.GetAsync(repair.AssignmentId.Value, cancellationToken);

        // Proceeds only if the assignment is still an enabled installation assignment for the same
        // scenario, still points at the profile recorded in the repair, and that profile lookup
        // still returns null. If any of these has changed, the repair no longer matches the state
        // it was computed from.
        if (current is null
            || !current.IsEnabled
            || current.ScopeKind != AiAssignmentScopeKind.Installation
            || !string.Equals(current.ScenarioId, repair.ScenarioId, StringComparison.OrdinalIgnoreCase)
            || !string.Equals(current.ProfileId, repair.PreviousProfileId, StringComparison.OrdinalIgnoreCase)
            || await this.profileStore.GetAsync(current.ProfileId, cancellationToken) is not null)
        {
            throw new AiConfigurationHealthChangedException();
        }

        // Copies every field of the current assignment except the profile id, which is replaced by
        // the target profile.
        await this.assignmentStore.UpsertAsync(new AiScenarioAssignment
        {
            AssignmentId = current.AssignmentId,
            ScopeKind = current.ScopeKind,
            ProjectReference = current.ProjectReference,
            ScenarioId = current.ScenarioId,
            ProfileId = repair.TargetProfileId,
            IsEnabled = current.IsEnabled,
            MaximumSensitivity = current.MaximumSensitivity,
            CreatedUtc = current.CreatedUtc
        }, cancellationToken);
        // Keeps the whole earlier assignment so rollback can write it back as it was.
        return new AppliedRepair(CreatedAssignmentId: null, PreviousAssignment: current);
    }

    /// <summary>
    /// Undoes steps newest first. A failed undo is collected and the loop carries on, so one bad
    /// step does not stop the others from being restored.
    /// </summary>
    private async Task<IReadOnlyList<Exception>> RollBackAsync(IReadOnlyList<AppliedRepair> applied)
    {
        var exceptions = new List<Exception>();
        foreach (var repair in applied.Reverse())
        {
            try
            {
                if (repair.CreatedAssignmentId is not null)
                {
                    // Uses CancellationToken.None so that a cancelled request does not also stop
                    // the cleanup after a failure.
                    await this.assignmentStore.DeleteAsync(repair.CreatedAssignmentId.Value, CancellationToken.None);
                }
                else if (repair.PreviousAssignment is not null)
                {
                    await this.assignmentStore.UpsertAsync(repair.PreviousAssignment, CancellationToken.None);
                }
            }
            catch (Exception rollbackException)
            {
                RecordRollbackException(exceptions, rollbackException);
            }
        }

        return exceptions;
    }

    private static void RecordRollbackException(
        ICollection<Exception> exceptions,
        Exception rollbackException)
    {
        exceptions.Add(rollbackException);
    }

    /// <summary>
    /// Runs the same checks as ApplyRepairAsync against a single listed snapshot, without writing
    /// anything. Reconnect repairs still look up the profile store to confirm that the old profile
    /// is gone.
    /// </summary>
    private async Task ValidateRepairsAsync(
        IReadOnlyList<AiConfigurationRepairAction> repairs,
        CancellationToken cancellationToken)
    {
        var assignments = await this.assignmentStore.ListAsync(cancellationToken);
        foreach (var repair in repairs)
        {
            if (repair.Kind == AiConfigurationRepairKind.CreateInstallationAssignment)
            {
                if (assignments.Any(item => item.IsEnabled
                    && item.ScopeKind == AiAssignmentScopeKind.Installation
                    && string.Equals(item.ScenarioId, repair.ScenarioId, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new AiConfigurationHealthChangedException();
                }

                continue;
            }

            var current = repair.AssignmentId is null
                ? null
                : assignments.FirstOrDefault(item => item.AssignmentId == repair.AssignmentId.Value);

            if (current is null
                || !current.IsEnabled
                || current.ScopeKind != AiAssignmentScopeKind.Installation
                || !string.Equals(current.ScenarioId, repair.ScenarioId, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(current.ProfileId, repair.PreviousProfileId, StringComparison.OrdinalIgnoreCase)
                || await this.profileStore.GetAsync(current.ProfileId, cancellationToken) is not null)
            {
                throw new AiConfigurationHealthChangedException();
            }
        }
    }

    /// <summary>
    /// Combines the settings flags, each profile's enabled state and derived health, and each
    /// assignment's identity, scope, target, enabled flag and modification time into one delimited
    /// string. It then returns the SHA-256 hash of that string as hex, so any change to these
    /// inputs changes the result.
    /// </summary>
    private static string CreateFingerprint(
        IAiSettings settings,
        IReadOnlyList<AiProviderProfile> profiles,
        IReadOnlyList<AiScenarioAssignment> assignments,
        IReadOnlyList<AiConfigurationProfileHealth> profileHealth)
    {
        var builder = new StringBuilder()
            .Append(settings.Enabled).Append('|')
            .Append(settings.ExternalEgressEnabled);
        // Both lists are sorted first, so the same state gives the same fingerprint whatever order
        // the stores return.
        foreach (var profile in profiles.OrderBy(item => item.ProfileId, StringComparer.OrdinalIgnoreCase))
        {
            // profileHealth is built from this same profile list, so each profile is matched with
            // the entry computed for it.
            var health = profileHealth.Single(item => string.Equals(
                item.ProfileId,
                profile.ProfileId,
                StringComparison.OrdinalIgnoreCase));
            builder.Append('|')
                .Append(profile.ProfileId).Append(':')
                .Append(profile.IsEnabled).Append(':')
                .Append(health.HasSecret).Append(':')
                .Append(health.HasDataApproval).Append(':')
                .Append(health.IsExternalTrafficAllowed).Append(':')
                .Append(health.LastProbeSucceeded);
        }

        // Adding ModifiedUtc ticks means an edit that leaves the other listed fields unchanged
        // still changes the fingerprint.
        foreach (var assignment in assignments.OrderBy(item => item.AssignmentId))
        {
            builder.Append('|')
                .Append(assignment.AssignmentId).Append(':')
                .Append(assignment.ScopeKind).Append(':')
                .Append(assignment.ProjectReference).Append(':')
                .Append(assignment.ScenarioId).Append(':')
                .Append(assignment.ProfileId).Append(':')
                .Append(assignment.IsEnabled).Append(':')
                .Append(assignment.ModifiedUtc.Ticks);
        }

        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(builder.ToString())));
    }

    /// <summary>
    /// Decides which assignment a scenario would use and whether it is ready. The checks stop at
    /// the first failing one, so each scenario reports at most one issue kind. The out parameter
    /// carries a repair only for a missing installation assignment or a missing profile.
    /// </summary>
    private static AiConfigurationScenarioHealth InspectScenario(
        string scenarioId,
        string projectReference,
        IAiSettings settings,
        IReadOnlyList<AiScenarioAssignment> allAssignments,
        IReadOnlyList<AiConfigurationProfileHealth> profiles,
        out AiConfigurationRepairAction repair)
    {
        repair = null;
        // Matches scenario ids case-insensitively, the same way the repair checks compare them.
        var assignments = allAssignments
            .Where(item => string.Equals(
                item.ScenarioId,
                scenarioId,
                StringComparison.OrdinalIgnoreCase))
            .ToArray();
        // Project-scoped assignments count only when a project reference is given and they match
        // it. The newest assignment sorts first.
        var project = string.IsNullOrWhiteSpace(projectReference)
            ? Array.Empty<AiScenarioAssignment>()
            : assignments
                .Where(item => item.IsEnabled
                    && item.ScopeKind == AiAssignmentScopeKind.Project
                    && string.Equals(
                        item.ProjectReference,
                        projectReference,
                        StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(item => item.ModifiedUtc)
                .ToArray();
        var installation = assignments
            .Where(item => item.IsEnabled && item.ScopeKind == AiAssignmentScopeKind.Installation)
            .OrderByDescending(item => item.ModifiedUtc)
            .ToArray();
        // Project assignments take precedence over installation ones. For example, with project
        // "P1", one enabled P1 assignment and two installation assignments, the P1 assignment is
        // used and the scenario is not ambiguous.
        var selectedCandidates = project.Length > 0 ? project : installation;
        // When there are several candidates at the chosen scope, the newest one is described, but
        // the scenario is never marked ready.
        if (selectedCandidates.Length > 1)
        {
            return Describe(selectedCandidates[0], false, AiConfigurationIssueKind.ScenarioAssignmentsAmbiguous);
        }

        if (selectedCandidates.Length == 0)
        {
            // A disabled installation assignment, or a disabled assignment for the requested
            // project, turns Missing into Disabled. Disabled assignments are never repaired
            // automatically.
            var hasDisabled = assignments.Any(item => !item.IsEnabled
                && (item.ScopeKind == AiAssignmentScopeKind.Installation
                    || !string.IsNullOrWhiteSpace(projectReference)
                        && item.ScopeKind == AiAssignmentScopeKind.Project
                        && string.Equals(
                            item.ProjectReference,
                            projectReference,
                            StringComparison.OrdinalIgnoreCase)));
            var issueKind = hasDisabled
                ? AiConfigurationIssueKind.ScenarioAssignmentDisabled
                : AiConfigurationIssueKind.ScenarioAssignmentMissing;
            // A new assignment is offered only at installation level, and only when no project
            // reference is given.
            if (!hasDisabled && string.IsNullOrWhiteSpace(projectReference))
            {
                repair = CreateRepair(
                    assignment: null,
                    scenarioId,
                    profiles,
                    AiConfigurationRepairKind.CreateInstallationAssignment);
            }

            return new AiConfigurationScenarioHealth
            {
                ScenarioId = scenarioId,
                ProjectReference = NormalizeOptional(projectReference),
                IssueKind = issueKind
            };
        }

        var selected = selectedCandidates[0];
        // Looks in the computed health list, not the store, so a profile without a health entry is
        // treated as missing.
        var profile = profiles.FirstOrDefault(item => string.Equals(
            item.ProfileId,
            selected.ProfileId,
            StringComparison.OrdinalIgnoreCase));
        if (profile is null)
        {
            // A reconnect is offered only for an installation-scope assignment; a project
            // assignment whose profile is missing gets no repair.
            if (selected.ScopeKind == AiAssignmentScopeKind.Installation && installation.Length == 1)
            {
                repair = CreateRepair(
                    selected,
                    scenarioId,
                    profiles,
                    AiConfigurationRepairKind.ReconnectInstallationAssignment);
            }

            return Describe(selected, false, AiConfigurationIssueKind.ScenarioProfileMissing);
        }

        // These checks run in a fixed order, so a disabled profile that also lacks a secret
        // reports only ScenarioProfileDisabled.
        if (!profile.IsEnabled)
        {
            return Describe(selected, false, AiConfigurationIssueKind.ScenarioProfileDisabled);
        }

        if (!profile.HasSecret)
        {
            return Describe(selected, false, AiConfigurationIssueKind.SecretMissing);
        }

        if (!profile.HasDataApproval)
        {
            return Describe(selected, false, AiConfigurationIssueKind.DataApprovalMissing);
        }

        if (!profile.IsExternalTrafficAllowed)
        {
            return Describe(selected, false, AiConfigurationIssueKind.ExternalEgressDisabled);
        }

        // The scenario is ready only when AI is globally enabled. Otherwise it reports AiDisabled,
        // which InspectAsync leaves out of the issue list.
        return Describe(
            selected,
            settings.Enabled,
            settings.Enabled ? null : AiConfigurationIssueKind.AiDisabled);

        // Captures scenarioId and projectReference from the enclosing method. It always normalizes
        // the project reference the same way the report does.
        AiConfigurationScenarioHealth Describe(
            AiScenarioAssignment assignment,
            bool ready,
            AiConfigurationIssueKind? issueKind)
            => new()
            {
                ScenarioId = scenarioId,
                ProjectReference = NormalizeOptional(projectReference),
                AssignmentId = assignment.AssignmentId,
                ScopeKind = assignment.ScopeKind,
                ProfileId = assignment.ProfileId,
                IsReady = ready,
                IssueKind = issueKind
            };
    }

    /// <summary>
    /// Offers a repair only when exactly one profile is a safe repair target. With zero targets, or
    /// two, it returns null and the scenario gets no repair. For a create repair the assignment is
    /// null, so AssignmentId and PreviousProfileId stay null.
    /// </summary>
    private static AiConfigurationRepairAction CreateRepair(
        AiScenarioAssignment assignment,
        string scenarioId,
        IReadOnlyList<AiConfigurationProfileHealth> profiles,
        AiConfigurationRepairKind kind)
    {
        var targets = profiles.Where(item => item.IsSafeRepairTarget).ToArray();
        if (targets.Length != 1)
        {
            return null;
        }

        return new AiConfigurationRepairAction
        {
            Kind = kind,
            AssignmentId = assignment?.AssignmentId,
            ScenarioId = scenarioId,
            PreviousProfileId = assignment?.ProfileId,
            TargetProfileId = targets[0].ProfileId
        };
    }

    /// <summary>
    /// Undo data for one applied repair. Only one field is set: a created assignment id, which is
    /// deleted on rollback, or the assignment as it was before the change, which is written back.
    /// </summary>
    private sealed record AppliedRepair(
        Guid? CreatedAssignmentId,
        AiScenarioAssignment PreviousAssignment);
}
