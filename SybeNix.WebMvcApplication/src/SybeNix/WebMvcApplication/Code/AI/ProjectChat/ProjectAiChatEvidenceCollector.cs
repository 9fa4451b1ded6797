/*
 * Gathers the evidence for one project chat question by trying several sources in a fixed order
 * and returning the first that yields a set. The order is: a resolved context envelope, a
 * rule-based knowledge query plan, a plan from the semantic planner, and finally the intent
 * collectors. The intent collectors walk requirements, recent finished test runs and their planned
 * test cases, filtering each item by the user's visibility. They cap how much they inspect and
 * record a note and a truncation flag when a cap is hit. Their per-intent sets are then merged
 * into one set with at most 40 facts.
 */
using System.Globalization;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Code.AI.Context;
using SybeNix.WebMvcApplication.Code.AI.Execution;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat;

/// <summary>
/// Fields hold only readonly collaborators; each call builds its own controllers and working lists.
/// </summary>
public sealed class ProjectAiChatEvidenceCollector : IProjectAiChatEvidenceCollector
{
    /// <summary>
    /// Caps the visible requirement chapters inspected per call; the lowest IDs win because
    /// chapters are sorted by ID first.
    /// </summary>
    private const int MaximumRequirementsToInspect = 500;
    /// <summary>
    /// Per-run cap on visible planned test cases; cases beyond it are skipped and reported in a
    /// note.
    /// </summary>
    private const int MaximumPlannedTestCasesPerRun = 2000;
    /// <summary>
    /// Shared character budget for all context facts of one resolution; only the field value counts
    /// against it, not the step title or column label.
    /// </summary>
    private const int MaximumContextEvidenceCharacters = 12000;
    /// <summary>
    /// Per-field cap; a longer value is cut to one character less than the limit plus an ellipsis,
    /// so the stored value has exactly the limit's length.
    /// </summary>
    private const int MaximumContextFieldCharacters = 2500;

    private readonly ProjectAiChatAnalyzer analyzer;
    private readonly ProjectAiChatQueryRouter queryRouter;
    private readonly IProjectAiChatLinkBuilder linkBuilder;
    private readonly ProjectKnowledgeExecutionService knowledgeExecutionService;
    private readonly ProjectKnowledgeQuestionPlanner knowledgePlanner;
    private readonly ProjectKnowledgeEvidenceBuilder knowledgeEvidenceBuilder;
    private readonly IProjectKnowledgeSemanticPlanner semanticPlanner;
    private readonly ProjectAiContextResolver projectAiContextResolver;

    public ProjectAiChatEvidenceCollector(ProjectAiChatAnalyzer analyzer, ProjectAiChatQueryRouter queryRouter,
                                          IProjectAiChatLinkBuilder linkBuilder, ProjectKnowledgeExecutionService knowledgeExecutionService,
                                          ProjectKnowledgeQuestionPlanner knowledgePlanner, ProjectKnowledgeEvidenceBuilder knowledgeEvidenceBuilder,
                                          IProjectKnowledgeSemanticPlanner semanticPlanner, ProjectAiContextResolver projectAiContextResolver)
    {
        this.analyzer = analyzer;
        this.queryRouter = queryRouter;
        this.linkBuilder = linkBuilder;
        this.knowledgeExecutionService = knowledgeExecutionService;
        this.knowledgePlanner = knowledgePlanner;
        this.knowledgeEvidenceBuilder = knowledgeEvidenceBuilder;
        this.semanticPlanner = semanticPlanner;
        this.projectAiContextResolver = projectAiContextResolver;
    }

    /// <summary>
    /// The order of the steps sets precedence: a resolved context envelope wins even when the
    /// question would also match a knowledge plan, and the semantic planner is only asked when
    /// neither earlier step produced a set.
    /// </summary>
    public async Task<ProjectAiChatEvidenceSet> CollectAsync(
        string question,
        IReadOnlyList<ProjectAiChatConversationContextTurn> previousTurns,
        ProjectAiContextEnvelope? contextEnvelope,
        Project project, User user,
        AiRequestContext aiContext, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(user);
        ArgumentNullException.ThrowIfNull(aiContext);
        // Cancellation is checked once here; later steps receive the token and check it inside
        // their loops.
        cancellationToken.ThrowIfCancellationRequested();

        // The normalized question is passed to every later step, so all sources see the same text.
        string normalizedQuestion = queryRouter.NormalizeQuestion(question);
        ProjectAiChatEvidenceSet? contextEvidence = this.CollectContext(normalizedQuestion, contextEnvelope, project, user, cancellationToken);
        if (contextEvidence is not null)
        {
            return contextEvidence;
        }

        ProjectAiChatEvidenceSet? knowledgeEvidence = this.TryCollectKnowledge(normalizedQuestion, previousTurns, project, user, cancellationToken);
        if (knowledgeEvidence is not null)
        {
            return knowledgeEvidence;
        }

        // When the planner rejects the specialized strategy, the semantic planner is asked for a
        // plan; this is the only awaited call in the collector.
        if (knowledgePlanner.ShouldUseSpecializedChatStrategy(normalizedQuestion, previousTurns) is false)
        {
            ProjectKnowledgeSemanticPlanningResult semanticResult =
                await this.semanticPlanner.CreatePlanAsync(normalizedQuestion, previousTurns, aiContext, cancellationToken);
            if (semanticResult.Status is ProjectKnowledgeSemanticPlanningStatus.Unavailable)
            {
                // An Unavailable status becomes an AiGatewayException carrying the planner's
                // error; if no error is present, an InvalidOperationException is thrown instead.
                throw new AiGatewayException(semanticResult.Error
                    ?? throw new InvalidOperationException("Ein nicht verfügbarer semantischer Plan benötigt einen Fehlerstatus."));
            }

            // A Planned status must carry a plan; any other non-Unavailable status skips straight
            // to the intent path with no intents.
            if (semanticResult.Status is ProjectKnowledgeSemanticPlanningStatus.Planned)
            {
                knowledgeEvidence = this.CollectKnowledge(normalizedQuestion,
                    semanticResult.Plan ?? throw new InvalidOperationException("Ein erfolgreicher semantischer Plan benötigt einen Abfrageplan."),
                    project, user, cancellationToken);
                if (knowledgeEvidence is not null)
                {
                    return knowledgeEvidence;
                }
            }

            // With an empty intent list, the merged set has no facts and its retrieval note says
            // that no data area could be assigned.
            return this.CollectLegacyEvidence(normalizedQuestion, Array.Empty<string>(), project, user, cancellationToken);
        }

        // The routed intent IDs decide which collectors run in CollectIntent.
        IReadOnlyList<string> intentIds = queryRouter.Route(normalizedQuestion, previousTurns, true);
        return this.CollectLegacyEvidence(normalizedQuestion, intentIds, project, user, cancellationToken);
    }

    private ProjectAiChatEvidenceSet CollectLegacyEvidence(
        string normalizedQuestion,
        IReadOnlyList<string> intentIds,
        Project project,
        User user,
        CancellationToken cancellationToken)
    {
        // One timestamp is shared by every per-intent set and the merged set, so they all report
        // the same generation time.
        DateTime generatedUtc = DateTime.UtcNow;
        // Intents are collected one after another in routing order; each position later becomes
        // the S prefix of that intent's fact IDs.
        List<ProjectAiChatEvidenceSet> evidenceSets = intentIds
            .Select(intentId => this.CollectIntent(intentId, project, user, generatedUtc, cancellationToken))
            .ToList();
        return MergeEvidence(normalizedQuestion, project.UniqueIDAsString, generatedUtc, evidenceSets);
    }

    private ProjectAiChatEvidenceSet? CollectContext(
        string question,
        ProjectAiContextEnvelope? envelope,
        Project project,
        User user,
        CancellationToken cancellationToken)
    {
        ProjectAiContextResolution contextResolution = this.projectAiContextResolver.Resolve(envelope, project, user, cancellationToken);
        // A resolution without both a result and a snapshot counts as no usable context, and
        // CollectAsync moves on to knowledge planning.
        if (contextResolution.Result is null || contextResolution.Snapshot is null)
        {
            return null;
        }

        ProjectAiChatEvidenceSet evidenceSet = this.knowledgeEvidenceBuilder.Build(question, project.UniqueIDAsString, contextResolution.Result);
        IReadOnlyList<ProjectAiChatFact> contextFacts = CreateContextFacts(contextResolution.Result.Steps);
        // The builder's facts are replaced by the per-cell context facts when there are any; the
        // resolved snapshot is attached as Context either way.
        return evidenceSet with
        {
            Facts = contextFacts.Count is 0 ? evidenceSet.Facts : contextFacts,
            Context = contextResolution.Snapshot
        };
    }

    /// <summary>
    /// Turns every non-blank cell into one fact, in step, row, column order, under the shared
    /// character budget and a 40-fact cap.
    /// </summary>
    private static IReadOnlyList<ProjectAiChatFact> CreateContextFacts(IReadOnlyList<ProjectKnowledgeStepResult> steps)
    {
        List<ProjectAiChatFact> facts = [];
        int remainingCharacters = MaximumContextEvidenceCharacters;
        foreach (ProjectKnowledgeStepResult step in steps)
        {
            foreach ((int rowIndex, ProjectKnowledgeRow row) in step.Rows.Index())
            {
                foreach (ProjectKnowledgeColumn column in step.Columns)
                {
                    string? value = row.Values.GetValueOrDefault(column.Name);
                    // Blank cells are skipped. Once the budget is spent, the remaining cells are
                    // skipped too, but the loops still run to the end.
                    if (string.IsNullOrWhiteSpace(value) || remainingCharacters <= 0)
                    {
                        continue;
                    }

                    // Example: with 2,000 characters left and a 3,000-character value, the limit
                    // is 2,000. The value becomes 1,999 characters plus an ellipsis, the budget
                    // drops to 0, and later cells are skipped.
                    int length = Math.Min(MaximumContextFieldCharacters, remainingCharacters);
                    string contextValue = value.Length <= length ? value : value[..(length - 1)] + "…";
                    string text = $"{step.Title} — {column.DisplayName}: {contextValue}.";
                    // The fact ID combines the step ID, the 1-based row number and the column
                    // name. The fact cites the row's source IDs.
                    facts.Add(new ProjectAiChatFact(
                        $"context:{step.StepId}:{rowIndex + 1}:{column.Name}",
                        text,
                        row.SourceIds));
                    remainingCharacters -= contextValue.Length;
                    // Stops at 40 facts, the same cap MergeEvidence applies to merged facts.
                    if (facts.Count >= 40)
                    {
                        return facts;
                    }
                }
            }
        }

        return facts;
    }

    private ProjectAiChatEvidenceSet? TryCollectKnowledge(
        string question,
        IReadOnlyList<ProjectAiChatConversationContextTurn> previousTurns,
        Project project,
        User user,
        CancellationToken cancellationToken)
    {
        // A null plan means the rule-based planner produced no query for this question and
        // conversation.
        ProjectKnowledgeQueryPlan? plan = this.knowledgePlanner.TryCreatePlan(question, previousTurns);
        if (plan is null)
        {
            return null;
        }

        return this.CollectKnowledge(question, plan, project, user, cancellationToken);
    }

    private ProjectAiChatEvidenceSet CollectKnowledge(
        string question,
        ProjectKnowledgeQueryPlan plan,
        Project project,
        User user,
        CancellationToken cancellationToken)
    {
        // The plan runs in the scope of the given project and user, and the builder turns the
        // result into an evidence set.
        ProjectKnowledgeResult result = this.knowledgeExecutionService.Execute(plan, project, user, cancellationToken);
        return this.knowledgeEvidenceBuilder.Build(question, project.UniqueIDAsString, result);
    }

    private ProjectAiChatEvidenceSet CollectIntent(string intentId, Project project, User user, DateTime generatedUtc, CancellationToken cancellationToken)
    {
        // The returned catalog entry is discarded; only the lookup by intent ID takes place here.
        ProjectAiChatIntentCatalog.GetRequired(intentId);
        List<ProjectAiRequirementCandidate> requirements = [];
        List<ProjectAiTestRunCandidate> runs = [];
        List<string> notes = [];
        bool isCollectionTruncated = false;

        // An intent ID not listed below collects nothing and is analyzed with empty lists.
        switch (intentId)
        {
            case "requirements-without-test-coverage":
                this.CollectRequirements(project, user, requirements, notes, ref isCollectionTruncated, cancellationToken);
                break;
            case "new-test-case-failures":
                // Loads the two most recent visible finished runs, without defect lookups.
                this.CollectTestRuns(project, user, false, 2, runs, notes, ref isCollectionTruncated, cancellationToken);
                break;
            case "defect-links-on-latest-failures":
                // Loads only the latest visible finished run and gathers defect links for its
                // failed cases.
                this.CollectTestRuns(project, user, true, 1, runs, notes, ref isCollectionTruncated, cancellationToken);
                break;
        }

        ProjectAiChatDataset dataset = new(requirements, runs, notes, isCollectionTruncated);
        ProjectAiChatEvidenceSet evidenceSet = this.analyzer.Analyze(intentId, project.UniqueIDAsString, dataset, generatedUtc);
        // Collector notes are appended after the analyzer's own notes with ordinal duplicates
        // removed, and the truncation flags are combined with OR.
        if (notes.Count > 0 || isCollectionTruncated)
        {
            evidenceSet = evidenceSet with
            {
                Notes = evidenceSet.Notes.Concat(notes).Distinct(StringComparer.Ordinal).ToList(),
                IsTruncated = evidenceSet.IsTruncated || isCollectionTruncated
            };
        }

        return evidenceSet;
    }

    private void CollectRequirements(
        Project project,
        User user,
        List<ProjectAiRequirementCandidate> destination,
        List<string> notes,
        ref bool isCollectionTruncated,
        CancellationToken cancellationToken)
    {
        // When the requirements module is disabled, only a note is added and the candidate list
        // stays empty.
        if (project.Settings.RequirementsEnabled is false)
        {
            notes.Add(AiRuntimeLocalization.RequirementsAreaUnavailable);
            return;
        }

        ReqChapterTreeController requirementsController = new(project, user);
        TestCaseTreeController testCaseController = new(project, user);
        // Sorting by ID before the cap makes the inspected subset the same on every call.
        List<ReqChapter> chapters = project.RequirementsManager.GetAllReqChaptersDeepFlat()
            .Where(requirementsController.CanViewChapter)
            .OrderBy(chapter => chapter.ID)
            .ToList();
        // Example: 620 visible chapters gives a note reporting 500 of 620, and only the first 500
        // are inspected.
        if (chapters.Count > MaximumRequirementsToInspect)
        {
            isCollectionTruncated = true;
            notes.Add($"Es wurden {MaximumRequirementsToInspect} von {chapters.Count} sichtbaren Anforderungen geprüft.");
        }

        foreach (ReqChapter chapter in chapters.Take(MaximumRequirementsToInspect))
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Linked test cases are deduplicated by ID, keeping the first. Hidden test cases are
            // still listed but flagged as not viewable by this user.
            List<ProjectAiLinkedTestCaseCandidate> linkedCases = ChainingManager.GetChainedItems(chapter, true, false)
                .OfType<TestCase>()
                .GroupBy(testCase => testCase.ID)
                .Select(group => group.First())
                .Select(testCase => new ProjectAiLinkedTestCaseCandidate(testCase.ID, testCaseController.CanViewTestCase(testCase)))
                .ToList();
            destination.Add(new ProjectAiRequirementCandidate(
                chapter.ID,
                chapter.TitleIntelligent ?? string.Empty,
                this.linkBuilder.Requirement(chapter.ID),
                true,
                linkedCases));
        }
    }

    /// <summary>
    /// Collects bug tracker items attached to the planned case, to its library test case and to
    /// each variant's result item; the same item may be found through several owners.
    /// </summary>
    private static IReadOnlyList<ProjectAiDefectLinkCandidate> CollectDefectLinks(
        Project project, User user, PlannedTestCase plannedCase, TestCase libraryCase, CancellationToken cancellationToken)
    {
        // A new module is built for each failed case, bound to this user.
        BugTrackerModule bugTrackerModule = new(project, () => user);
        BugTrackerItemManager manager = bugTrackerModule.BugTrackerItemManager;
        List<(BugTrackerItem Item, IBugTrackerAware Owner)> matches = [];

        AddLinks(manager, plannedCase, matches, cancellationToken);
        AddLinks(manager, libraryCase, matches, cancellationToken);
        foreach (PlannedTestCaseVariant variant in plannedCase.Variants)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (variant.ResultItem is not null)
            {
                AddLinks(manager, variant.ResultItem, matches, cancellationToken);
            }
        }

        // Deduplication by item ID keeps the first owner found, in the order planned case, library
        // case, then variants; that owner is the one passed to GetBugTicketUrl. Results are sorted
        // by alternative issue ID in current culture ignoring case, then by numeric ID.
        return matches
            .GroupBy(match => match.Item.ID)
            .Select(group => group.First())
            .OrderBy(match => match.Item.AlternativeIssueIDIntelligent, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(match => match.Item.ID)
            .Select(match => new ProjectAiDefectLinkCandidate(
                match.Item.ID.ToString(CultureInfo.InvariantCulture),
                match.Item.AlternativeIssueIDIntelligent ?? $"#{match.Item.ID}",
                match.Item.State ?? string.Empty,
                bugTrackerModule.GetBugTicketUrl(match.Item.IssueID, match.Item.AlternativeIssueID, match.Owner) ?? string.Empty,
                true,
                $"BugTrackerItems:{match.Item.ID}"))
            .ToList();
    }

    /// <summary>
    /// Pairs each bug tracker item with the owner it was found on, so the ticket URL can later be
    /// built for that owner.
    /// </summary>
    private static void AddLinks(
        BugTrackerItemManager manager,
        IBugTrackerAware owner,
        ICollection<(BugTrackerItem Item, IBugTrackerAware Owner)> destination,
        CancellationToken cancellationToken)
    {
        foreach (BugTrackerItem bugTrackerItem in manager.GetBugTrackerItemsForObject(owner))
        {
            cancellationToken.ThrowIfCancellationRequested();
            destination.Add((bugTrackerItem, owner));
        }
    }

    private static ProjectAiChatEvidenceSet MergeEvidence(
        string question,
        string projectReference,
        DateTime generatedUtc,
        IReadOnlyList<ProjectAiChatEvidenceSet> evidenceSets)
    {
        // Prefixes fact IDs by the 1-based position of their set, so equal IDs from different
        // intents stay distinct; fact x from the second set becomes S2-x.
        List<ProjectAiChatFact> workingFacts = evidenceSets
            .SelectMany((evidence, strategyIndex) => evidence.Facts.Select(fact => new ProjectAiChatFact(
                $"S{strategyIndex + 1}-{fact.FactId}",
                fact.Text,
                fact.SourceIds)))
            .ToList();
        // Keeps the first 40 facts in intent order; later intents lose their facts first when the
        // total is larger.
        List<ProjectAiChatFact> facts = workingFacts.Take(40).ToList();
        // Sources are deduplicated by ID, keeping the first, and kept only if a retained fact
        // cites them, so trimmed facts also drop their sources.
        List<ProjectAiChatEvidenceSource> sources = evidenceSets
            .SelectMany(evidence => evidence.Sources)
            .GroupBy(source => source.SourceId, StringComparer.Ordinal)
            .Select(group => group.First())
            .Where(source => facts.SelectMany(fact => fact.SourceIds).Contains(source.SourceId, StringComparer.Ordinal))
            .ToList();
        // The retrieval note is always appended after the per-intent notes, with ordinal
        // duplicates removed.
        List<string> notes = evidenceSets.SelectMany(evidence => evidence.Notes)
            .Append(CreateRetrievalNote(evidenceSets))
            .Distinct(StringComparer.Ordinal)
            .ToList();
        // Match counts are summed over all sets. The result is marked truncated if any set was
        // truncated or more than 40 facts existed before trimming.
        return new ProjectAiChatEvidenceSet(
            new ProjectAiChatIntent(
                "free-project-question",
                question,
                ProjectKnowledgeLocalization.FreeQuestionTitle,
                ProjectKnowledgeLocalization.FreeQuestionDescription,
                ProjectKnowledgeLocalization.FreeQuestionCaption),
            projectReference,
            generatedUtc,
            facts,
            sources,
            notes,
            evidenceSets.Sum(evidence => evidence.TotalMatchCount),
            evidenceSets.Any(evidence => evidence.IsTruncated) || workingFacts.Count > 40);
    }

    private static string CreateRetrievalNote(IReadOnlyCollection<ProjectAiChatEvidenceSet> evidenceSets)
    {
        // No evaluated intent yields a fixed note instead of a caption list.
        if (evidenceSets.Count is 0)
        {
            return "Die Frage konnte keinem freigegebenen Datenraum sicher zugeordnet werden.";
        }

        // Captions are deduplicated ordinally and joined with semicolons in intent order.
        string[] captions = evidenceSets.Select(evidence => evidence.Intent.EvidenceCaption).Distinct(StringComparer.Ordinal).ToArray();
        return "Für diese Frage wurden folgende Datenräume geprüft: " + string.Join("; ", captions) + ".";
    }

    private void CollectTestRuns(
        Project project,
        User user,
        bool includeDefects,
        int maximumRuns,
        ICollection<ProjectAiTestRunCandidate> destination,
        List<string> notes,
        ref bool isCollectionTruncated,
        CancellationToken cancellationToken)
    {
        TestRunController runController = new(project);
        TestRunTreeController runTreeController = new(project, user);
        // Only finished runs the user may view are considered, newest finish date first, with ties
        // broken by the higher ID. Then at most maximumRuns are kept.
        List<TestRun> runs = runController.GetAllTestRunsForUser(user)
            .Where(run => run.State is TestRunState.Finished)
            .Where(runTreeController.CanViewTestRun)
            .OrderByDescending(run => run.DateFinished)
            .ThenByDescending(run => run.ID)
            .Take(maximumRuns)
            .ToList();

        foreach (TestRun run in runs)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // The shared ref flag lets any single run's cap mark the whole collection truncated.
            destination.Add(this.CollectTestRun(project, user, run, includeDefects, notes, ref isCollectionTruncated, cancellationToken));
        }
    }

    private ProjectAiTestRunCandidate CollectTestRun(
        Project project,
        User user,
        TestRun run,
        bool includeDefects,
        ICollection<string> notes,
        ref bool isCollectionTruncated,
        CancellationToken cancellationToken)
    {
        PlannedTestCaseTreeController plannedController = new(project, user);
        TestCaseTreeController testCaseController = new(project, user);
        // All planned cases of the run are flattened, filtered for visibility and sorted by ID, so
        // the per-run cap keeps the lowest IDs.
        List<PlannedTestCase> plannedCases = TestRunManager.GetAllPlannedTestCasesDeepFlat(run)
            .Where(plannedController.CanViewPlannedTestCase)
            .OrderBy(plannedCase => plannedCase.ID)
            .ToList();
        if (plannedCases.Count > MaximumPlannedTestCasesPerRun)
        {
            isCollectionTruncated = true;
            notes.Add($"Im Testlauf „{run.Name}“ wurden {MaximumPlannedTestCasesPerRun} von {plannedCases.Count} sichtbaren geplanten Testfällen geprüft.");
        }

        List<ProjectAiTestCaseResultCandidate> caseResults = [];
        foreach (PlannedTestCase plannedCase in plannedCases.Take(MaximumPlannedTestCasesPerRun))
        {
            cancellationToken.ThrowIfCancellationRequested();
            TestCase? testCase = plannedCase.TestCase;
            // Planned cases without a library test case, or whose test case is hidden, are dropped
            // entirely. This differs from linked requirement cases, which stay listed but flagged.
            if (testCase is null || testCaseController.CanViewTestCase(testCase) is false)
            {
                continue;
            }

            // A missing cumulated result maps to Unknown.
            ProjectAiTestOutcome outcome = ToOutcome(plannedCase.CumulatedResult?.Mode);
            // Defect lookups run only when requested and only for failed cases; other cases get an
            // empty list.
            IReadOnlyList<ProjectAiDefectLinkCandidate> defects = includeDefects && outcome is ProjectAiTestOutcome.Failed
                ? CollectDefectLinks(project, user, plannedCase, testCase, cancellationToken)
                : [];
            // The title falls back from the library case to the planned case, then to an empty
            // string.
            caseResults.Add(new ProjectAiTestCaseResultCandidate(
                testCase.ID,
                testCase.Title ?? plannedCase.Title ?? string.Empty,
                this.linkBuilder.TestCase(testCase.ID),
                true,
                outcome,
                defects));
        }

        // A nameless run gets a generated name from its ID, and the finish date is normalized to
        // UTC.
        return new ProjectAiTestRunCandidate(
            run.ID,
            run.Name ?? $"Testlauf {run.ID}",
            ToUtc(run.DateFinished),
            this.linkBuilder.TestRun(run.ID),
            true,
            caseResults);
    }

    /// <summary>
    /// Any mode other than Passed, Failed or Inconclusive, including null, maps to Unknown.
    /// </summary>
    private static ProjectAiTestOutcome ToOutcome(TestResultMode? mode) => mode switch
    {
        TestResultMode.Passed => ProjectAiTestOutcome.Passed,
        TestResultMode.Failed => ProjectAiTestOutcome.Failed,
        TestResultMode.Inconclusive => ProjectAiTestOutcome.Inconclusive,
        _ => ProjectAiTestOutcome.Unknown
    };

    /// <summary>
    /// UTC values pass through unchanged. Local and Unspecified values are both treated as local
    /// time, so in a UTC+2 zone an Unspecified 10:00 becomes 08:00 UTC.
    /// </summary>
    private static DateTime ToUtc(DateTime value) => value.Kind is DateTimeKind.Utc
        ? value
        : DateTime.SpecifyKind(value, DateTimeKind.Local).ToUniversalTime();
}
