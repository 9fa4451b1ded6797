/*
 * Turns the step results of a completed project knowledge query into one chat evidence set. Build
 * runs each step through CreateScopedFacts, which sends the step to a builder chosen by its
 * operation and entity: count steps, whitelisted-column row facts, grouped release-risk or
 * blind-spot signals, counterfactual rows, or a generic title fallback. Build then keeps only the
 * first 40 facts and the sources those facts cite. It adds one rich result per step, along with
 * notes and row totals. Finally it hands the finished set and the plan to the answer passport
 * builder, and that passport is attached to a copy of the set.
 */
using System.Linq;
using System.Text.Json;
using RuntimeWebMain.AI.AnswerPassport;
using RuntimeWebMain.AI.ProjectChat;

namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// Converts validated project knowledge rows into deterministic evidence for the optional ASK AI explanation layer.
/// </summary>
public sealed class ProjectKnowledgeEvidenceBuilder
{
    /// <summary>
    /// Whitelist of column names used for test_run_history rows. Names match ordinally, so case
    /// matters. The fact lists the kept columns in the step's column order, not in this array's
    /// order.
    /// </summary>
    private static readonly string[] HistoryFactFields =
    [
        "title",
        "historyUtc",
        "isFinished",
        "totalResultCount",
        "successfulCount",
        "partiallySuccessfulCount",
        "failedCount",
        "notTestedCount",
        "successRatePercent",
        "partialRatePercent",
        "failureRatePercent",
        "dataCompletenessPercent"
    ];


    /// <summary>
    /// Whitelist of column names used for test_case_history rows. Columns not named here are left
    /// out of the fact text but stay in the rich result rows.
    /// </summary>
    private static readonly string[] TestCaseHistoryFactFields =
    [
        "id",
        "title",
        "observedRunCount",
        "failedRunCount",
        "failureRatePercent",
        "successFailureTransitionCount",
        "hasSuccessFailureTransition",
        "lastObservedUtc",
        "latestOutcome",
        "contributingSourceCount",
        "sourcesTruncated"
    ];

    /// <summary>
    /// Whitelist of column names used for test_failure_cluster rows. A column listed here but
    /// absent from the step adds nothing to the fact.
    /// </summary>
    private static readonly string[] FailureClusterFactFields =
    [
        "clusterId",
        "clusterBasis",
        "groupingStrength",
        "clusterSize",
        "distinctTestCaseCount",
        "evidenceSummary",
        "sharedDefectReferences",
        "testRunId",
        "testRunTitle",
        "testRunCompletedUtc",
        "testCaseId",
        "testCaseTitle",
        "tester",
        "defectReferences",
        "attachmentCount",
        "attachmentExtensions"
    ];

    /// <summary>
    /// Whitelist of column names used for test_failure_recurrence rows. It is filtered the same way
    /// as the other whitelists, ordinally and in step column order.
    /// </summary>
    private static readonly string[] FailureRecurrenceFactFields =
    [
        "recurrenceId",
        "recurrenceBasis",
        "indicatorStrength",
        "rootCauseStatus",
        "isRecurring",
        "occurrenceCount",
        "distinctRunCount",
        "distinctTestCaseCount",
        "distinctEnvironmentCount",
        "firstOccurrenceUtc",
        "lastOccurrenceUtc",
        "evidenceSummary",
        "sharedDefectReferences",
        "affectedRuns",
        "affectedEnvironments",
        "affectedBuilds",
        "changeReferences",
        "hypothesis",
        "nextCheck",
        "testRunId",
        "testRunTitle",
        "testRunCompletedUtc",
        "testEnvironmentTitle",
        "testCaseId",
        "testCaseTitle",
        "tester",
        "defectReferences",
        "memberEvidenceSummary",
        "memberChangeReferences"
    ];

    /// <summary>
    /// Whitelist of column names used by CreateReleaseContextFacts for release_context rows.
    /// </summary>
    private static readonly string[] ReleaseContextFactFields =
    [
        "title",
        "kind",
        "status",
        "startDate",
        "endDate",
        "externalReference",
        "visibleTestPlanCount",
        "visibleTestPlans",
        "visibleTestRunCount",
        "visibleTestRuns",
        "visibleRequirementCount",
        "visibleRequirements",
        "dataQuality"
    ];

    /// <summary>
    /// Never null after construction, so Build can call it without a check.
    /// </summary>
    private readonly IAiAnswerPassportBuilder answerPassportBuilder;

    /// <summary>Takes the answer passport builder the services hold, else the default one (the services build the
    /// builder by the public constructor).</summary>
    internal ProjectKnowledgeEvidenceBuilder(IServiceProvider? serviceProvider)
        : this(serviceProvider?.GetService(typeof(IAiAnswerPassportBuilder)) as IAiAnswerPassportBuilder)
    {
    }

    /// <summary>
    /// Creates the evidence builder.
    /// </summary>
    /// <param name="answerPassportBuilder">Optional deterministic answer passport builder.</param>
    public ProjectKnowledgeEvidenceBuilder(IAiAnswerPassportBuilder? answerPassportBuilder = null)
    {
        // A null argument, including a service provider with no registered builder, falls back to
        // a new AiAnswerPassportBuilder.
        this.answerPassportBuilder = answerPassportBuilder ?? new AiAnswerPassportBuilder();
    }

    /// <summary>
    /// Builds optional explanation evidence from completed read-only knowledge steps.
    /// </summary>
    /// <param name="question">Original user question.</param>
    /// <param name="projectReference">Project or workspace reference.</param>
    /// <param name="result">Completed knowledge execution result.</param>
    /// <returns>Structured AI evidence set.</returns>
    public ProjectAiChatEvidenceSet Build(string question, string projectReference, ProjectKnowledgeResult result)
    {
        // Blank question or project reference throws before any step is read; result must be
        // non-null.
        ArgumentException.ThrowIfNullOrWhiteSpace(question);
        ArgumentException.ThrowIfNullOrWhiteSpace(projectReference);
        ArgumentNullException.ThrowIfNull(result);

        // Facts follow step order, then row order, and stop after 40, so early steps take
        // priority. Because the sequence is lazy, later steps past the cap are never turned into
        // facts. Example: a first step yielding 35 facts and a second yielding 10 keep all 35 plus
        // the second step's first 5.
        List<ProjectAiChatFact> facts = result.Steps
            .SelectMany(CreateScopedFacts)
            .Take(40)
            .ToList();
        // Collects every source id cited by a kept fact, so sources cited only by facts dropped at
        // the cap are excluded below.
        HashSet<string> sourceIds = facts
            .SelectMany(fact => fact.SourceIds)
            .ToHashSet(StringComparer.Ordinal);
        // Keeps only sources cited by kept facts. When several steps list the same source id, the
        // first occurrence wins.
        IReadOnlyList<ProjectAiChatEvidenceSource> sources = result.Steps
            .SelectMany(step => step.Sources)
            .Where(source => sourceIds.Contains(source.SourceId))
            .DistinctBy(source => source.SourceId, StringComparer.Ordinal)
            .Select(source => new ProjectAiChatEvidenceSource(
                source.SourceId,
                source.DisplayName,
                source.SourceKind,
                source.ProjectReference,
                source.ObjectReference,
                source.Url,
                source.Sensitivity))
            .ToList();

        // Maps plan steps by id so each rich result can carry its query for export. ToDictionary
        // throws if two plan steps share an id.
        Dictionary<string, ProjectKnowledgeQueryStep> exportQueries = result.Plan.Steps.ToDictionary(
            step => step.StepId,
            StringComparer.Ordinal);
        // Rich results cover every executed step, unlike facts, which are capped at 40. A step
        // with no matching plan entry gets a null ExportQuery.
        IReadOnlyList<ProjectAiChatRichResult> richResults = result.Steps
            .Select(step => new ProjectAiChatRichResult(
                step.StepId,
                ResolveRichResultKind(step),
                step.Title,
                step.TotalCount,
                step.Columns,
                step.Rows,
                step.IsTruncated)
            {
                ExportQuery = exportQueries.GetValueOrDefault(step.StepId),
                AppliedConstraints = step.AppliedConstraints
            })
            .ToList();
        // A count step contributes its TotalCount (null counts as 0, capped at int.MaxValue);
        // every other step contributes its returned row count. Example: a count step with
        // TotalCount 12 and a list step with 3 rows give 15.
        int visibleRowCount = result.Steps.Sum(step =>
            step.Operation == ProjectKnowledgeOperation.Count
                ? Convert.ToInt32(Math.Min(step.TotalCount ?? 0, int.MaxValue))
                : step.Rows.Count);
        // The authorized-scope note is always appended and duplicates are removed ordinally, so it
        // appears once even when result.Notes already holds it. The truncation flag is true if any
        // step was truncated.
        ProjectAiChatEvidenceSet evidenceSet = new(
            new ProjectAiChatIntent(
                "free-project-question",
                question,
                ProjectKnowledgeLocalization.FreeQuestionTitle,
                ProjectKnowledgeLocalization.FreeQuestionDescription,
                ProjectKnowledgeLocalization.FreeQuestionCaption),
            projectReference,
            result.GeneratedUtc,
            facts,
            sources,
            [
                .. result.Notes.Append(ProjectKnowledgeLocalization.AuthorizedScopeOnlyNote).Distinct(StringComparer.Ordinal)
            ],
            visibleRowCount,
            result.Steps.Any(step => step.IsTruncated))
            {
                RichResults = richResults
            };

        // The passport is computed from the finished set before it has a passport, then attached
        // to a copy made with a with expression.
        return evidenceSet with
        {
            AnswerPassport = answerPassportBuilder.Build(evidenceSet, result.Plan)
        };
    }

    /// <summary>
    /// Arms are tried in order, so entity-specific List kinds win over the generic Count and Group
    /// arms. Example: a test_failure_cluster step with a Count operation becomes Metric. A List
    /// step for test_case_history or release_context falls to Table.
    /// </summary>
    private static ProjectAiChatRichResultKind ResolveRichResultKind(ProjectKnowledgeStepResult step)
        => step switch
        {
            { Entity: "test_failure_cluster", Operation: ProjectKnowledgeOperation.List } => ProjectAiChatRichResultKind.FailureClusters,
            { Entity: "test_failure_recurrence", Operation: ProjectKnowledgeOperation.List } => ProjectAiChatRichResultKind.FailureRecurrences,
            { Entity: "release_risk_signal", Operation: ProjectKnowledgeOperation.List } => ProjectAiChatRichResultKind.ReleaseRisk,
            { Entity: "release_risk_counterfactual", Operation: ProjectKnowledgeOperation.List } => ProjectAiChatRichResultKind.ReleaseRiskCounterfactual,
            { Entity: "blind_spot_signal", Operation: ProjectKnowledgeOperation.List } => ProjectAiChatRichResultKind.BlindSpotRadar,
            { Entity: "test_run_history", Operation: ProjectKnowledgeOperation.List } => ProjectAiChatRichResultKind.TrendChart,
            { Operation: ProjectKnowledgeOperation.Count } => ProjectAiChatRichResultKind.Metric,
            { Operation: ProjectKnowledgeOperation.Group } => ProjectAiChatRichResultKind.Chart,
            _ => ProjectAiChatRichResultKind.Table
        };

    /// <summary>
    /// Wraps each fact's text with the step's applied constraints through ScopedFact, leaving fact
    /// ids and source ids unchanged.
    /// </summary>
    private static IEnumerable<ProjectAiChatFact> CreateScopedFacts(ProjectKnowledgeStepResult step)
        => CreateFacts(step).Select(fact => fact with
        {
            Text = ProjectKnowledgeLocalization.ScopedFact(step.AppliedConstraints, fact.Text)
        });

    /// <summary>
    /// Yields facts for one step with ids of the form knowledge:stepId:n, where n starts at 1. The
    /// release-risk branch is the exception: its ids use context and signal ids instead.
    /// </summary>
    private static IEnumerable<ProjectAiChatFact> CreateFacts(ProjectKnowledgeStepResult step)
    {
        // The count check comes before any entity check, so a count step of any entity yields
        // exactly one fact built from its total and all of its step sources.
        if (step.Operation == ProjectKnowledgeOperation.Count)
        {
            string[] sourceIds = step.Sources.Select(source => source.SourceId).ToArray();
            yield return new ProjectAiChatFact($"knowledge:{step.StepId}:count", $"{step.Title}: {step.TotalCount ?? 0}.", sourceIds);
            yield break;
        }

        // For each row, joins DisplayName: value for the whitelisted columns. A missing value is
        // written as EmptyValue, and the fact cites that row's own source ids.
        if (step.Entity == "test_run_history")
        {
            foreach ((int index, ProjectKnowledgeRow row) in step.Rows.Index())
            {
                IEnumerable<string> parts = step.Columns
                    .Where(static column => HistoryFactFields.Contains(column.Name, StringComparer.Ordinal))
                    .Select(column => column.DisplayName + ": " + (row.Values.GetValueOrDefault(column.Name) ?? ProjectKnowledgeLocalization.EmptyValue));
                yield return new ProjectAiChatFact($"knowledge:{step.StepId}:{index + 1}", step.Title + ": " + string.Join(", ", parts) + ".", row.SourceIds);
            }

            yield break;
        }

        if (step.Entity == "test_case_history")
        {
            foreach ((int index, ProjectKnowledgeRow row) in step.Rows.Index())
            {
                IEnumerable<string> parts = step.Columns
                    .Where(static column => TestCaseHistoryFactFields.Contains(column.Name, StringComparer.Ordinal))
                    .Select(column => column.DisplayName + ": " + (row.Values.GetValueOrDefault(column.Name) ?? ProjectKnowledgeLocalization.EmptyValue));
                yield return new ProjectAiChatFact($"knowledge:{step.StepId}:{index + 1}", step.Title + ": " + string.Join(", ", parts) + ".", row.SourceIds);
            }

            yield break;
        }

        if (step.Entity == "test_failure_cluster")
        {
            foreach ((int index, ProjectKnowledgeRow row) in step.Rows.Index())
            {
                IEnumerable<string> parts = step.Columns
                    .Where(static column => FailureClusterFactFields.Contains(column.Name, StringComparer.Ordinal))
                    .Select(column => column.DisplayName + ": " + (row.Values.GetValueOrDefault(column.Name) ?? ProjectKnowledgeLocalization.EmptyValue));
                yield return new ProjectAiChatFact($"knowledge:{step.StepId}:{index + 1}", step.Title + ": " + string.Join(", ", parts) + ".", row.SourceIds);
            }

            yield break;
        }

        if (step.Entity == "test_failure_recurrence")
        {
            foreach ((int index, ProjectKnowledgeRow row) in step.Rows.Index())
            {
                IEnumerable<string> parts = step.Columns
                    .Where(static column => FailureRecurrenceFactFields.Contains(column.Name, StringComparer.Ordinal))
                    .Select(column => column.DisplayName + ": " + (row.Values.GetValueOrDefault(column.Name) ?? ProjectKnowledgeLocalization.EmptyValue));
                yield return new ProjectAiChatFact($"knowledge:{step.StepId}:{index + 1}", step.Title + ": " + string.Join(", ", parts) + ".", row.SourceIds);
            }

            yield break;
        }

        if (step.Entity == "release_risk_signal")
        {
            foreach (ProjectAiChatFact fact in CreateReleaseRiskFacts(step))
            {
                yield return fact;
            }

            yield break;
        }

        if (step.Entity == "release_risk_counterfactual")
        {
            foreach (ProjectAiChatFact fact in CreateCounterfactualFacts(step))
            {
                yield return fact;
            }

            yield break;
        }

        if (step.Entity == "blind_spot_signal")
        {
            foreach (ProjectAiChatFact fact in CreateBlindSpotFacts(step))
            {
                yield return fact;
            }

            yield break;
        }

        if (step.Entity == "release_context")
        {
            foreach (ProjectAiChatFact fact in CreateReleaseContextFacts(step))
            {
                yield return fact;
            }

            yield break;
        }

        // Fallback for any other entity. The title column is found case-insensitively, unlike the
        // ordinal whitelist checks above; the first match wins.
        ProjectKnowledgeColumn? titleColumn = step.Columns.FirstOrDefault(static column =>
            string.Equals(column.Name, "title", StringComparison.OrdinalIgnoreCase));
        foreach ((int index, ProjectKnowledgeRow row) in step.Rows.Index())
        {
            // With a title column, the fact text is only the title value, or UntitledValue when
            // missing. Without one, every column is listed as DisplayName: value.
            string value = titleColumn is null
                ? string.Join(
                    ", ",
                    step.Columns.Select(column => column.DisplayName + ": " + (row.Values.GetValueOrDefault(column.Name) ?? ProjectKnowledgeLocalization.EmptyValue)))
                : row.Values.GetValueOrDefault(titleColumn.Name) ?? ProjectKnowledgeLocalization.UntitledValue;
            yield return new ProjectAiChatFact($"knowledge:{step.StepId}:{index + 1}", step.Title + ": " + value + ".", row.SourceIds);
        }
    }

    /// <summary>
    /// One fact per release_context row, built from the whitelisted columns only, the same way as
    /// the history entities.
    /// </summary>
    private static IEnumerable<ProjectAiChatFact> CreateReleaseContextFacts(ProjectKnowledgeStepResult step)
    {
        foreach ((int index, ProjectKnowledgeRow row) in step.Rows.Index())
        {
            IEnumerable<string> parts = step.Columns
                .Where(static column => ReleaseContextFactFields.Contains(column.Name, StringComparer.Ordinal))
                .Select(column => column.DisplayName + ": " + (row.Values.GetValueOrDefault(column.Name) ?? ProjectKnowledgeLocalization.EmptyValue));
            yield return new ProjectAiChatFact($"knowledge:{step.StepId}:{index + 1}", step.Title + ": " + string.Join(", ", parts) + ".", row.SourceIds);
        }
    }

    private static IEnumerable<ProjectAiChatFact> CreateReleaseRiskFacts(ProjectKnowledgeStepResult step)
    {
        // Groups rows by context and signal id, with a missing contextId treated as legacy. This
        // lets a signal spread over several rows produce one fact pair instead of one fact per
        // row.
        foreach (IGrouping<string, ProjectKnowledgeRow> group in step.Rows.GroupBy(row =>
                     (row.Values.GetValueOrDefault("contextId") ?? "legacy") + "\\0" +
                     row.Values.GetValueOrDefault("signalId")))
        {
            // All text fields come from the group's first row; later rows add only their source
            // ids.
            ProjectKnowledgeRow first = group.First();
            // A missing signalId becomes unknown in the fact ids, while the grouping key uses an
            // empty value for it.
            string signalId = first.Values.GetValueOrDefault("signalId") ?? "unknown";
            string contextId = first.Values.GetValueOrDefault("contextId") ?? "legacy";
            string contextTitle = first.Values.GetValueOrDefault("contextTitle");
            string contextPrefix = string.IsNullOrWhiteSpace(contextTitle)
                ? string.Empty
                : ProjectKnowledgeLocalization.ReleaseRiskContextTitle + ": " + contextTitle + ". ";
            // Merges the source ids of every row in the group, removing duplicates ordinally and
            // keeping first-seen order.
            string[] sourceIds = group.SelectMany(static row => row.SourceIds).Distinct(StringComparer.Ordinal).ToArray();

            yield return new ProjectAiChatFact(
                $"knowledge:{step.StepId}:{contextId}:{signalId}:assessment",
                contextPrefix +
                first.Values.GetValueOrDefault("title") + ": " +
                first.Values.GetValueOrDefault("observedValue") + "; " +
                first.Values.GetValueOrDefault("level") + "; " +
                first.Values.GetValueOrDefault("dataQuality") + ". " +
                first.Values.GetValueOrDefault("limitation"),
                sourceIds);
            // The second fact of the pair holds the calculation basis: calculation, threshold,
            // data timestamp, and focus and baseline run titles. Its id ends in basis, where the
            // first ends in assessment.
            yield return new ProjectAiChatFact(
                $"knowledge:{step.StepId}:{contextId}:{signalId}:basis",
                contextPrefix +
                ProjectKnowledgeLocalization.ReleaseRiskCalculation + ": " +
                first.Values.GetValueOrDefault("calculation") + " " +
                ProjectKnowledgeLocalization.ReleaseRiskThreshold + ": " +
                first.Values.GetValueOrDefault("threshold") + " " +
                ProjectKnowledgeLocalization.ReleaseRiskDataAsOf + ": " +
                first.Values.GetValueOrDefault("dataAsOfUtc") + ". " +
                ProjectKnowledgeLocalization.ReleaseRiskFocusRun + ": " +
                first.Values.GetValueOrDefault("focusRunTitle") + "; " +
                ProjectKnowledgeLocalization.ReleaseRiskBaselineRun + ": " +
                first.Values.GetValueOrDefault("baselineRunTitle") + ".",
                sourceIds);
        }
    }

    /// <summary>
    /// Yields one fact per (contextId, signalId) group. Missing ids group as empty strings, and
    /// fact ids use the 1-based group position.
    /// </summary>
    private static IEnumerable<ProjectAiChatFact> CreateBlindSpotFacts(ProjectKnowledgeStepResult step)
    {
        foreach ((int index, IGrouping<(string ContextId, string SignalId), ProjectKnowledgeRow> group) in step.Rows
                     .GroupBy(static row => (
                         ContextId: row.Values.GetValueOrDefault("contextId") ?? string.Empty,
                         SignalId: row.Values.GetValueOrDefault("signalId") ?? string.Empty))
                     .Index())
        {
            // Text fields come from the first row in the group, as in the release-risk facts.
            IReadOnlyDictionary<string, string> values = group.First().Values;
            string contextTitle = values.GetValueOrDefault("contextTitle");
            // Lists at most three distinct, non-blank driver titles in first-seen order. Example:
            // drivers A, A, B, blank, C, D give A, B, C.
            string[] affectedContexts = group
                .Select(static row => row.Values.GetValueOrDefault("driverTitle"))
                .Where(static value => !string.IsNullOrWhiteSpace(value))
                .Distinct(StringComparer.Ordinal)
                .Take(3)
                .ToArray();
            // When no row has a driver title, the driver sentence is left out entirely.
            string contextSuffix = affectedContexts.Length == 0
                ? string.Empty
                : $" {ProjectKnowledgeLocalization.ReleaseRiskDriver}: {string.Join(", ", affectedContexts)}.";
            yield return new ProjectAiChatFact(
                $"knowledge:{step.StepId}:{index + 1}",
                (string.IsNullOrWhiteSpace(contextTitle)
                    ? string.Empty
                    : ProjectKnowledgeLocalization.ReleaseRiskContextTitle + ": " + contextTitle + ". ") +
                values.GetValueOrDefault("title") + ": " +
                ProjectKnowledgeLocalization.BlindSpotStatus + ": " + values.GetValueOrDefault("status") + "; " +
                ProjectKnowledgeLocalization.BlindSpotPriority + ": " + values.GetValueOrDefault("priority") + "; " +
                values.GetValueOrDefault("observedValue") + " " +
                ProjectKnowledgeLocalization.BlindSpotThreshold + ": " + values.GetValueOrDefault("threshold") + ". " +
                ProjectKnowledgeLocalization.ReleaseRiskLimitation + ": " + values.GetValueOrDefault("limitation") + ". " +
                ProjectKnowledgeLocalization.BlindSpotNextCheck + ": " + values.GetValueOrDefault("nextCheck") + "." +
                contextSuffix,
                [.. group.SelectMany(static row => row.SourceIds).Distinct(StringComparer.Ordinal)]);
        }
    }

    /// <summary>
    /// One fact per counterfactual row, prefixed with the context title when present.
    /// </summary>
    private static IEnumerable<ProjectAiChatFact> CreateCounterfactualFacts(ProjectKnowledgeStepResult step)
    {
        foreach ((int index, ProjectKnowledgeRow row) in step.Rows.Index())
        {
            string contextTitle = row.Values.GetValueOrDefault("contextTitle");
            string contextPrefix = string.IsNullOrWhiteSpace(contextTitle)
                ? string.Empty
                : ProjectKnowledgeLocalization.ReleaseRiskContextTitle + ": " + contextTitle + ". ";
            // A non-blank afterObservedValue marks a simulated result. In that case the body shows
            // before, after and change values; otherwise it shows the row's reason, or nothing.
            bool hasResult = !string.IsNullOrWhiteSpace(row.Values.GetValueOrDefault("afterObservedValue"));
            string body = hasResult
                ? $"{ProjectKnowledgeLocalization.BeforeObservedValue}: {row.Values.GetValueOrDefault("beforeObservedValue")}; {ProjectKnowledgeLocalization.AfterObservedValue}: {row.Values.GetValueOrDefault("afterObservedValue")}; {ProjectKnowledgeLocalization.CounterfactualChange}: {row.Values.GetValueOrDefault("change")}"
                : row.Values.GetValueOrDefault("reason") ?? string.Empty;
            // The assumption, status and target count always appear ahead of the body, and the
            // simulation notice is added at the end as is.
            yield return new ProjectAiChatFact(
                $"knowledge:{step.StepId}:{index + 1}",
                contextPrefix +
                ProjectKnowledgeLocalization.CounterfactualAssumption + ": " + row.Values.GetValueOrDefault("assumption") + ". " +
                ProjectKnowledgeLocalization.SimulationStatus + ": " + row.Values.GetValueOrDefault("status") + "; " +
                ProjectKnowledgeLocalization.SimulationTargetCount + ": " + row.Values.GetValueOrDefault("targetCount") + ". " +
                row.Values.GetValueOrDefault("title") + ": " + body + ". " +
                row.Values.GetValueOrDefault("simulationNotice"),
                row.SourceIds);
        }
    }
}
