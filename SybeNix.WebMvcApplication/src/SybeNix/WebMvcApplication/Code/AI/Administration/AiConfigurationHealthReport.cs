namespace SybeNix.WebMvcApplication.Code.AI.Administration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Summarizes the effective AI configuration health without exposing secret values.
    /// </summary>
    public sealed record AiConfigurationHealthReport
    {
        /// <summary>
        /// Gets the deterministic fingerprint of the effective configuration.
        /// </summary>
        public required string Fingerprint { get; init; }

        /// <summary>
        /// Gets a value indicating whether assistant execution is enabled globally.
        /// </summary>
        public bool IsAiEnabled { get; init; }

        /// <summary>
        /// Gets a value indicating whether outbound provider calls are globally enabled.
        /// </summary>
        public bool IsExternalEgressEnabled { get; init; }

        /// <summary>
        /// Gets the deployment project reference without credentials.
        /// </summary>
        public string? ProjectReference { get; init; }

        /// <summary>
        /// Gets sanitized profile rows.
        /// </summary>
        public required IReadOnlyList<AiConfigurationProfileHealth> Profiles { get; init; }

        /// <summary>
        /// Gets scenario readiness rows.
        /// </summary>
        public required IReadOnlyList<AiConfigurationScenarioHealth> Scenarios { get; init; }

        /// <summary>
        /// Gets configuration issues discovered before request execution.
        /// </summary>
        public required IReadOnlyList<AiConfigurationIssue> Issues { get; init; }

        /// <summary>
        /// Gets allowlisted repair actions available to operators.
        /// </summary>
        public required IReadOnlyList<AiConfigurationRepairAction> Repairs { get; init; }

        /// <summary>
        /// Gets the aggregate health state.
        /// </summary>
        public AiConfigurationHealthState State
        {
            // Derived on every read from the current lists rather than stored, so it always agrees
            // with Repairs and Issues.
            get
            {
                // Repairs are checked before issues, so any available repair reports Repairable
                // even when issues also exist. Moving the issue check first would hide repairable
                // configurations as NeedsAttention.
                if (this.Repairs.Count > 0)
                    return AiConfigurationHealthState.Repairable;

                // Reached only when no repairs exist. An empty issue list then means Ready; one or
                // more issues without an allowlisted repair means NeedsAttention.
                if (this.Issues.Count == 0)
                    return AiConfigurationHealthState.Ready;

                return AiConfigurationHealthState.NeedsAttention;
            }
        }

        /// <summary>
        /// Gets the number of ready scenarios.
        /// </summary>
        public int ReadyScenarioCount => this.Scenarios.Count(item => item.IsReady);

        /// <summary>
        /// Finds a scenario health row by identifier.
        /// </summary>
        /// <param name="scenarioId">Case-insensitive scenario identifier.</param>
        /// <returns>Scenario health, or null.</returns>
        public AiConfigurationScenarioHealth? FindScenario(string scenarioId)
        {
            // Returns the first match, so duplicate identifiers differing only in case resolve to
            // the earlier row. A null identifier matches only a row whose identifier is also null,
            // and no match yields null.
            return this.Scenarios.FirstOrDefault(item =>
                StringComparer.OrdinalIgnoreCase.Equals(item.ScenarioId, scenarioId));
        }
    }
}
