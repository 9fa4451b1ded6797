/*
 * Builds the input for an AI review of one test case, or of a pair of test cases compared for
 * duplication, using only data the given user may view in the given project. Resolve loads and
 * permission-checks the test case and creates a primary source. It then appends variants,
 * duplicate candidates, execution history, attributes, attachments and relations, in that order,
 * to one shared list capped at 16 sources, so earlier kinds take the slots when space runs out.
 * Each step reports whether its context was cut, and these flags are ORed together and passed with
 * the list through the source budget before the result is assembled. ResolveDuplicatePair instead
 * builds exactly two JSON-content sources from the similarity service's comparison.
 */
using RuntimeWebMain.AI.TestCaseReview;
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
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
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Code.AI.Review;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

/// <summary>
/// Loads one test case through the current user's visibility rules and
/// materializes it as review input. It does not call the AI server.
/// </summary>
public sealed class GarravioTestCaseReviewInputResolver(Project project, User user)
{
    /// <summary>
    /// Limits passed to the text normalizers for the review title and the primary source display
    /// name; the third caps how many recent result items the execution history inspects.
    /// </summary>
    private const int MaximumTitleCharacters = 1000;
    private const int MaximumDisplayNameCharacters = 500;
    private const int MaximumExecutionResultsEvaluated = 500;

    /// <summary>
    /// Returns false without adding anything when attributes are disabled in the project settings;
    /// otherwise returns the truncation flag from AddSourcesWithinBudget.
    /// </summary>
    private bool AddVisibleAttributes(
        TestCase testCase,
        List<TestCaseReviewSource> sources,
        string? outputLanguage,
        CancellationToken cancellationToken)
    {
        if (!project.Settings.SettingsAttributeStyles.AttributesEnabled)
            return false;

        // Viewing the test case through its interface gives access to CumulatedEffectiveAttributes
        // and Type, which the flag below compares against.
        IAttributeAware attributeAware = testCase;
        // Only supported field types reach the materializer. The last constructor argument is true
        // when the attribute's ObjectID differs from the test case ID or its ObjectType differs
        // from the test case type (compared case-insensitively), so attributes that come from
        // another object are marked.
        TestCaseReviewSourceMaterialization materialized = GarravioTestCaseReviewAttributeMaterializer.Materialize(
            project.UniqueIDAsString,
            testCase.ID,
            attributeAware.CumulatedEffectiveAttributes
                .Where(attribute => GarravioTestCaseReviewAttributeMaterializer.IsSupportedFieldType(
                    attribute.AttributeStyleField.FieldType))
                .Select(attribute => new TestCaseReviewAttributeValue(
                    attribute.ID,
                    attribute.UICategoryName,
                    attribute.Name,
                    attribute.Value,
                    attribute.AttributeStyleField.FieldType,
                    attribute.ObjectID != testCase.ID
                        || !string.Equals(attribute.ObjectType, attributeAware.Type, StringComparison.OrdinalIgnoreCase))),
            outputLanguage,
            cancellationToken);
        return AddSourcesWithinBudget(sources, materialized);
    }

    /// <summary>
    /// Collects up to 40 linked requirements, 40 test cases this one depends on and 40 test cases
    /// depending on it, each filtered to the project and to what the user may view.
    /// </summary>
    private bool AddVisibleRelations(
        TestCase testCase,
        List<TestCaseReviewSource> sources,
        string? outputLanguage,
        CancellationToken cancellationToken)
    {
        const int maximumRelationsPerType = 40;
        // One controller per tree applies the user's view rules to requirement chapters and to
        // test cases.
        var requirementController = new ReqChapterTreeController(project, user);
        var testCaseController = new TestCaseTreeController(project, user);
        // Requirement links are read only when requirements are enabled. Chapters are deduplicated
        // by ID and ordered by ID, so repeated chain entries count once and the same 40 are chosen
        // on every call.
        TestCaseReviewRelationValue[] requirements = project.Settings.RequirementsEnabled
            ? ChainingManager.GetChainedItems(testCase, true, false)
                .OfType<ReqChapter>()
                .Where(chapter => chapter.Project?.UniqueID == project.UniqueID)
                .Where(requirementController.CanViewChapter)
                .GroupBy(chapter => chapter.ID)
                .Select(group => group.First())
                .OrderBy(chapter => chapter.ID)
                .Take(maximumRelationsPerType + 1)
                .Select(chapter => new TestCaseReviewRelationValue(
                    "linked_requirement",
                    chapter.ID,
                    chapter.TitleIntelligent))
                .ToArray()
            : [];

        // When a dependency has no target, the null-conditional chain makes it fail the project
        // comparison, so the `target!` below is reached only for kept items; the order comes from
        // the dependency objects' own comparison.
        TestCaseReviewRelationValue[] dependedOn = testCase.DependentTestCases
            .OrderBy(dependency => dependency)
            .Select(dependency => dependency.DependsOnTestCase)
            .Where(target => target?.Project?.UniqueID == project.UniqueID)
            .Where(testCaseController.CanViewTestCase)
            .Take(maximumRelationsPerType + 1)
            .Select(target => new TestCaseReviewRelationValue(
                "depends_on_test_case",
                target!.ID,
                target.TitleIntelligent))
            .ToArray();

        // Mirror of the previous query for the reverse direction: each dependency's TestCase is
        // the one that depends on this test case.
        TestCaseReviewRelationValue[] dependedOnBy = testCase.DependOnThisTestCase
            .OrderBy(dependency => dependency)
            .Select(dependency => dependency.TestCase)
            .Where(target => target?.Project?.UniqueID == project.UniqueID)
            .Where(testCaseController.CanViewTestCase)
            .Take(maximumRelationsPerType + 1)
            .Select(target => new TestCaseReviewRelationValue(
                "depended_on_by_test_case",
                target!.ID,
                target.TitleIntelligent))
            .ToArray();

        TestCaseReviewRelationValue[] relations =
        [
            .. requirements.Take(maximumRelationsPerType),
            .. dependedOn.Take(maximumRelationsPerType),
            .. dependedOnBy.Take(maximumRelationsPerType),
        ];
        TestCaseReviewSourceMaterialization materialized = GarravioTestCaseReviewRelationMaterializer.Materialize(
            project.UniqueIDAsString,
            testCase.ID,
            relations,
            outputLanguage,
            cancellationToken);
        // Each relation type fetches one item beyond its cap, and that extra item is trimmed before
        // materializing. Having more than 40 relations of any one type marks the context as truncated.
        return AddSourcesWithinBudget(sources, materialized)
            || requirements.Length > maximumRelationsPerType
            || dependedOn.Length > maximumRelationsPerType
            || dependedOnBy.Length > maximumRelationsPerType;
    }

    /// <summary>
    /// Returns false with nothing added when the test case has no attachments; a null collection is
    /// treated as empty.
    /// </summary>
    private bool AddVisibleAttachments(
        TestCase testCase,
        List<TestCaseReviewSource> sources,
        string? outputLanguage,
        CancellationToken cancellationToken)
    {
        IAttachmentAware attachmentAware = testCase;
        AttachmentCollection attachments = attachmentAware.Attachments ?? [];
        if (attachments.Count == 0)
            return false;

        // Non-linked attachment files are expected under the project base folder in
        // Attachments/<object type>, and this folder is passed as their managed root.
        var managedRoot = new DirectoryInfo(
            Path.Combine(project.BaseFolderPath.FullName, "Attachments", attachmentAware.Type));
        TestCaseReviewSourceMaterialization materialized = new GarravioTestCaseReviewAttachmentMaterializer().Materialize(
            project.UniqueIDAsString,
            testCase.ID,
            attachments.Select(attachment =>
            {
                // Dynamically linked attachments are given no managed root below; the helper
                // receives the linked flag and decides the file reference for both cases.
                FileInfo? managedFile = GarravioAiReviewAttachmentContentMaterializer.CreateManagedFileReference(
                    managedRoot,
                    attachment.FileName,
                    attachment.IsDynamicallyLinked);
                return new TestCaseReviewAttachmentValue(
                    attachment.ID,
                    attachment.UserReadableName,
                    attachment.FileName,
                    attachment.Remarks,
                    attachment.IsDynamicallyLinked,
                    managedFile,
                    attachment.IsDynamicallyLinked ? null : managedRoot,
                    attachment.DateModified);
            }),
            outputLanguage,
            cancellationToken);
        return AddSourcesWithinBudget(sources, materialized);
    }

    /// <summary>
    /// Shared cap of 16 sources for the whole review object. It adds what fits and reports
    /// truncation when the materializer already truncated or when it produced more sources than
    /// there were free slots. Example: with 14 sources present and 5 materialized, capacity is 2,
    /// two are added and true is returned. Math.Max keeps Take from receiving a negative count.
    /// </summary>
    private static bool AddSourcesWithinBudget(List<TestCaseReviewSource> sources, TestCaseReviewSourceMaterialization materialized)
    {
        const int maximumSourcesPerObject = 16;
        int capacity = maximumSourcesPerObject - sources.Count;
        sources.AddRange(materialized.Sources.Take(Math.Max(0, capacity)));
        return materialized.IsContextTruncated || materialized.Sources.Count > capacity;
    }

    /// <summary>
    /// Ranks the selected test case against other visible test cases and materializes the best
    /// matches. Returns true when the source cap cut them or when more than 10,000 candidates
    /// existed.
    /// </summary>
    private bool AddVisibleDuplicateCandidates(
        TestCase testCase,
        string title,
        string? description,
        IReadOnlyList<TestCaseReviewVariantValue> variants,
        List<TestCaseReviewSource> sources,
        string? outputLanguage,
        CancellationToken cancellationToken)
    {
        const int maximumComparisons = 10_000;
        const int maximumReturnedCandidates = 12;

        // The selected test case is compared with its first variant in the given order, which need
        // not be the primary one.
        TestCaseReviewDuplicateCandidateValue selected = CreateComparisonValue(
            testCase.ID,
            title,
            description,
            variants.FirstOrDefault());

        var controller = new TestCaseTreeController(project, user);
        // Candidates exclude the test case itself, other projects and anything the user cannot
        // view. Ordering by ID makes the 10,000-item window the same on every call, and reading
        // one item more shows whether it overflowed.
        TestCase[] candidates = [.. project.TestCaseManager.GetAllTestCasesDeepFlat(false, null)
            .Where(candidate => candidate.ID != testCase.ID)
            .Where(candidate => candidate.Project?.UniqueID == project.UniqueID)
            .Where(controller.CanViewTestCase)
            .OrderBy(candidate => candidate.ID)
            .Take(maximumComparisons + 1)];
        // Ranking uses title and description only, with no variant, so no variant data is loaded
        // for thousands of candidates.
        var candidateValues = candidates
            .Take(maximumComparisons)
            .Select(candidate => CreateComparisonValue(
                candidate.ID,
                candidate.TitleIntelligent,
                candidate.Description,
                null))
            .ToArray();
        IReadOnlyList<TestCaseReviewDuplicateCandidateMatch> matches =
            GarravioTestCaseReviewDuplicateCandidateFinder.Rank(
                selected,
                candidateValues,
                maximumReturnedCandidates,
                cancellationToken);

        // Every ranked match comes from candidateValues, whose IDs all come from candidates, so
        // the lookup below finds each matched test case.
        Dictionary<int, TestCase> candidatesById = candidates.ToDictionary(candidate => candidate.ID);
        // Only the at most 12 returned matches are rebuilt with variant steps and expected
        // results, so the materialized comparison shows richer data than the ranking used.
        var comparableCandidates = matches
            .Select(match =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                TestCase target = candidatesById[match.Candidate.TestCaseId];
                // The primary variant is preferred; without one, the first in natural order is
                // used; a test case with no variants yields a comparison value without steps or
                // expected results.
                TestCaseVariant? primaryVariant = target.Variants
                    .OrderByDescending(variant => variant.IsPrimary)
                    .ThenBy(variant => variant)
                    .FirstOrDefault();
                return CreateComparisonValue(
                    target.ID,
                    target.TitleIntelligent,
                    target.Description,
                    primaryVariant is null ? null : CreateVariantValue(primaryVariant));
            })
            .ToArray();

        TestCaseReviewSourceMaterialization materialized = GarravioTestCaseReviewDuplicateCandidateFinder.Materialize(
            project.UniqueIDAsString,
            testCase.ID,
            selected,
            comparableCandidates,
            outputLanguage,
            cancellationToken);
        return AddSourcesWithinBudget(sources, materialized) || candidates.Length > maximumComparisons;
    }

    /// <summary>
    /// Gathers outcomes from finished test runs for this test case, newest result first, and
    /// returns true when the source cap cut them or when more than 500 result items existed.
    /// </summary>
    private bool AddVisibleExecutionHistory(
        TestCase testCase,
        List<TestCaseReviewSource> sources,
        string? outputLanguage,
        CancellationToken cancellationToken)
    {
        var plannedTestCaseController = new PlannedTestCaseTreeController(project, user);
        var testRunController = new TestRunTreeController(project, user);
        // Administrators skip only the test run view check below; the planned test case view check
        // still applies to them.
        bool canInspectAllRuns = UserManager.UserHasRole(user, UserRole.Administrator);
        // Ordering by result ID descending and reading one past the limit keeps the newest 500 and
        // detects the overflow.
        PlannedTestCaseResultItem[] items = [.. project.TestRunManager
            .GetAllPlannedTestCaseResultItemsForTestCase(testCase.ID)
            .OrderByDescending(result => result.ID)
            .Take(MaximumExecutionResultsEvaluated + 1)];
        var evidence = new List<TestCaseReviewExecutionEvidenceValue>();
        // Key that keeps one evidence entry per run, planned test case and variant. Because items
        // arrive newest first, the entry kept is the one with the highest result ID.
        var seenIdentities = new HashSet<(int RunId, int PlannedTestCaseId, int VariantId)>();

        foreach (PlannedTestCaseResultItem result in items.Take(MaximumExecutionResultsEvaluated))
        {
            cancellationToken.ThrowIfCancellationRequested();
            PlannedTestCase? plannedTestCase = result.PlannedTestCase;
            // Skips results whose planned test case belongs to another test case or is hidden,
            // that have no test run, whose run the user may not view (unless administrator), or
            // whose run is not finished or has no finish date.
            if (plannedTestCase?.TestCase?.ID != testCase.ID
                || !plannedTestCaseController.CanViewPlannedTestCase(plannedTestCase)
                || plannedTestCase.TestRun is not TestRun testRun
                || (!canInspectAllRuns && !testRunController.CanViewTestRun(testRun))
                || testRun.State != TestRunState.Finished
                || testRun.DateFinished == DateTime.MinValue)
            {
                continue;
            }

            // Results with no test result or with a mode outside the three mapped ones are skipped
            // before the duplicate check, so they do not block a later result with the same
            // identity.
            string? outcome = ToExecutionOutcome(result.TestResult?.Mode);
            if (outcome is null)
                continue;
            var identity = (testRun.ID, plannedTestCase.ID, result.PlannedTestCaseVariantID);
            if (!seenIdentities.Add(identity))
                continue;

            // The variant ID is 0 when the result has no planned test case variant.
            evidence.Add(new TestCaseReviewExecutionEvidenceValue(
                result.ID,
                testRun.ID,
                testRun.TitleIntelligent,
                testRun.DateFinished,
                result.PlannedTestCaseVariant?.TestCaseVariantID ?? 0,
                outcome));
        }
        TestCaseReviewSourceMaterialization materialized = GarravioTestCaseReviewExecutionEvidenceMaterializer.Materialize(
            project.UniqueIDAsString,
            testCase.ID,
            evidence,
            outputLanguage,
            cancellationToken);
        return AddSourcesWithinBudget(sources, materialized) || items.Length > MaximumExecutionResultsEvaluated;
    }

    /// <summary>
    /// Normalizes the texts used for duplicate comparison with limits of 500 for the title and
    /// 1,500 each for the description, steps and expected results; a null variant gives null inputs
    /// for the last two.
    /// </summary>
    private static TestCaseReviewDuplicateCandidateValue CreateComparisonValue(
        int testCaseId,
        string? title,
        string? description,
        TestCaseReviewVariantValue? variant)
        => new(
            testCaseId,
            GarravioAiReviewTextMaterializer.NormalizePlainText(title, 500).Value,
            GarravioAiReviewTextMaterializer.NormalizeHtml(description, 1500).Value,
            GarravioAiReviewTextMaterializer.NormalizeHtml(variant?.Steps.EffectiveHtml, 1500).Value,
            GarravioAiReviewTextMaterializer.NormalizeHtml(variant?.ExpectedResults.EffectiveHtml, 1500).Value);

    /// <summary>
    /// Quick rows are left empty and marked not truncated, because this value is built only for
    /// duplicate comparison.
    /// </summary>
    private static TestCaseReviewVariantValue CreateVariantValue(TestCaseVariant variant)
        => new(variant.ID, variant.TitleLong, variant.IsPrimary,
            new TestCaseReviewVariantFieldValue(!variant.IsPrerequisitesDescriptionEmpty, variant.EffectivePrerequisitesDescription),
            new TestCaseReviewVariantFieldValue(!variant.IsTestStepsDescriptionEmpty, variant.EffectiveTestStepsDescription),
            new TestCaseReviewVariantFieldValue(!variant.IsExpectedResultsDescriptionEmpty, variant.EffectiveExpectedResultsDescription),
            [],
            false);

    /// <summary>
    /// Maps the three executable modes to outcome labels; any other mode, or null, returns null and
    /// the result is skipped by the caller.
    /// </summary>
    private static string? ToExecutionOutcome(TestResultMode? mode)
        => mode switch
        {
            TestResultMode.Executable => "success",
            TestResultMode.PartiallyExecutable => "partial",
            TestResultMode.NotExecutable => "failure",
            _ => null,
        };

    /// <summary>
    /// Returns null when the ID is not positive, when the test case does not exist or belongs to
    /// another project, or when the user may not view it.
    /// </summary>
    public RuntimeWebMain.AI.TestCaseReview.TestCaseReviewInput? Resolve(
        int testCaseId,
        string? outputLanguage,
        string? focus,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        if (testCaseId <= 0)
            return null;

        TestCase? testCase = project.TestCaseManager.GetTestCaseByID(testCaseId);
        if (testCase?.Project?.UniqueID != project.UniqueID)
            return null;

        var treeController = new TestCaseTreeController(project, user);
        if (!treeController.CanViewTestCase(testCase))
            return null;

        MaterializedReviewText title = GarravioAiReviewTextMaterializer.NormalizePlainText(
            testCase.TitleIntelligent,
            MaximumTitleCharacters);
        // An empty normalized title is replaced by a generated one that is not marked truncated,
        // so the review always has a title.
        if (string.IsNullOrEmpty(title.Value))
            title = new MaterializedReviewText($"Testfall {testCase.ID}", false);

        // The description is normalized from HTML with a limit of 8,000, and its truncation flag
        // feeds both the primary source and the overall flag.
        MaterializedReviewText description = GarravioAiReviewTextMaterializer.NormalizeHtml(testCase.Description, 8_000);
        var sources = new List<TestCaseReviewSource>
        {
            CreatePrimarySource(testCase, title, description),
        };

        // Variant materialization runs before all other context kinds, so variants fill the slots
        // right after the primary source.
        VariantValues variants = CreateVariantValues(testCase, cancellationToken);
        TestCaseReviewSourceMaterialization materialized = GarravioTestCaseReviewVariantMaterializer.Materialize(
            project.UniqueIDAsString,
            testCase.ID,
            variants.Values,
            outputLanguage,
            cancellationToken);
        // Only the primary source is present here, so 15 slots remain; overflow is recorded in the
        // overall flag below, not through AddSourcesWithinBudget.
        int remainingPrimaryCapacity = 16 - sources.Count;
        sources.AddRange(materialized.Sources.Take(remainingPrimaryCapacity));
        // The call order below sets priority for the remaining slots: duplicates, then execution
        // history, attributes, attachments and relations, the last of which receive only what is
        // left.
        bool duplicateContextTruncated = AddVisibleDuplicateCandidates(
            testCase,
            title.Value,
            description.Value,
            variants.Values,
            sources,
            outputLanguage,
            cancellationToken);
        bool executionContextTruncated = AddVisibleExecutionHistory(testCase, sources, outputLanguage, cancellationToken);
        bool attributeContextTruncated = AddVisibleAttributes(testCase, sources, outputLanguage, cancellationToken);
        bool attachmentContextTruncated = AddVisibleAttachments(testCase, sources, outputLanguage, cancellationToken);
        bool relationContextTruncated = AddVisibleRelations(testCase, sources, outputLanguage, cancellationToken);
        // Any truncation, whether of a text field, a loaded collection or the source cap, marks
        // the whole context as truncated before budgeting.
        bool isContextTruncated = title.IsTruncated
            || description.IsTruncated
            || variants.IsTruncated
            || materialized.IsContextTruncated
            || materialized.Sources.Count > remainingPrimaryCapacity
            || duplicateContextTruncated
            || executionContextTruncated
            || attributeContextTruncated
            || attachmentContextTruncated
            || relationContextTruncated;
        string reference = $"test-case:{testCase.ID}";
        // The primary source ID is read before budgeting and passed with the combined flag, and
        // the budget's own IsContextTruncated is what the result reports.
        TestCaseReviewBudgetedSources budgeted = GarravioTestCaseReviewSourceBudget.Apply(
            project.UniqueIDAsString,
            reference,
            title.Value,
            sources[0].SourceId,
            outputLanguage,
            focus,
            isContextTruncated,
            sources);
        // The list is replaced by the budgeted sources, so the object version, primary source ID
        // and Sources below all use the budgeted set.
        sources = [.. budgeted.Sources];

        return new RuntimeWebMain.AI.TestCaseReview.TestCaseReviewInput
        {
            ProjectReference = project.UniqueIDAsString,
            TestCaseReference = reference,
            ObjectVersion = RuntimeWebMain.AI.TestCaseReview.TestCaseReviewObjectVersion.Create(
                testCase.UniqueID,
                testCase.DateModified,
                title.Value,
                description.Value,
                sources),
            Title = title.Value,
            PrimarySourceId = sources[0].SourceId,
            OutputLanguage = outputLanguage,
            Focus = focus,
            IsContextTruncated = budgeted.IsContextTruncated,
            Sources = sources,
        };
    }

    /// <summary>
    /// Takes up to 8 variants in their natural order and reads a ninth to report whether more
    /// exist.
    /// </summary>
    private static VariantValues CreateVariantValues(TestCase testCase, CancellationToken cancellationToken)
    {
        const int maximumVariants = 8;
        TestCaseVariant[] loadedVariants = [.. testCase.Variants.OrderBy(variant => variant)
            .Take(maximumVariants + 1)];
        var variants = new List<TestCaseReviewVariantValue>();
        foreach (TestCaseVariant variant in loadedVariants.Take(maximumVariants))
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Quick rows are built per variant, and their own truncation flag is stored in the
            // variant value rather than in the overall variants flag.
            QuickRowValues quickRows = CreateQuickRows(variant, cancellationToken);
            variants.Add(new TestCaseReviewVariantValue(variant.ID, variant.TitleLong, variant.IsPrimary,
                new TestCaseReviewVariantFieldValue(!variant.IsPrerequisitesDescriptionEmpty, variant.EffectivePrerequisitesDescription),
                new TestCaseReviewVariantFieldValue(!variant.IsTestStepsDescriptionEmpty, variant.EffectiveTestStepsDescription),
                new TestCaseReviewVariantFieldValue(!variant.IsExpectedResultsDescriptionEmpty, variant.EffectiveExpectedResultsDescription),
                quickRows.Values,
                quickRows.IsTruncated));
        }
        return new VariantValues(variants, loadedVariants.Length > maximumVariants);
    }

    /// <summary>
    /// Takes up to 30 rows per variant and 12 cells per row, reading one extra of each to set the
    /// row-level and cell-level truncation flags.
    /// </summary>
    private static QuickRowValues CreateQuickRows(TestCaseVariant variant, CancellationToken cancellationToken)
    {
        const int maximumQuickRowsPerVariant = 30, maximumQuickCellsPerRow = 12;
        TestCaseQuickRow[] loadedRows = [.. variant.QuickRows.OrderBy(row => row)
            .Take(maximumQuickRowsPerVariant + 1)];
        var rows = new List<TestCaseReviewQuickRowValue>();
        foreach (TestCaseQuickRow quickRow in loadedRows.Take(maximumQuickRowsPerVariant))
        {
            cancellationToken.ThrowIfCancellationRequested();
            TestCaseQuickCell[] loadedCells = [.. quickRow.Cells.OrderBy(cell => cell)
                .Take(maximumQuickCellsPerRow + 1)];
            // A cell whose quick style field is missing gets a null field name.
            rows.Add(new TestCaseReviewQuickRowValue(quickRow.ID,
                [.. loadedCells.Take(maximumQuickCellsPerRow)
                    .Select(cell => new TestCaseReviewQuickCellValue(cell.ID, cell.QuickStyleField?.Name, cell.Value))],
                loadedCells.Length > maximumQuickCellsPerRow));
        }
        return new QuickRowValues(rows, loadedRows.Length > maximumQuickRowsPerVariant);
    }

    /// <summary>
    /// Pairs of collected values and whether their source collection was larger than its cap.
    /// </summary>
    private sealed record VariantValues(IReadOnlyList<TestCaseReviewVariantValue> Values, bool IsTruncated);
    private sealed record QuickRowValues(IReadOnlyList<TestCaseReviewQuickRowValue> Values, bool IsTruncated);
    /// <summary>
    /// The source ID and object reference both equal the test case reference used in Resolve, which
    /// then reads the primary source ID from sources[0].
    /// </summary>
    private TestCaseReviewSource CreatePrimarySource(
        TestCase testCase,
        MaterializedReviewText title,
        MaterializedReviewText description)
    {
        // The content is line-based text: the mode line, whether a description exists, then the
        // normalized description. This source is marked as internal sensitivity.
        var source = new TestCaseReviewSource
        {
            SourceId = $"test-case:{testCase.ID}",
            DisplayName = GarravioAiReviewTextMaterializer.NormalizePlainText(title.Value, MaximumDisplayNameCharacters).Value,
            SourceKind = "test_case",
            ProjectReference = project.UniqueIDAsString,
            ObjectReference = $"test-case:{testCase.ID}",
            Content = $"mode={(testCase.IsQuick ? "quick" : "standard")}\n" +
                $"description_present={(!string.IsNullOrEmpty(description.Value) ? "true" : "false")}\n" +
                $"description:\n{description.Value}",
            IsTruncated = title.IsTruncated || description.IsTruncated,
            Sensitivity = SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiSensitivity.Internal,
        };
        return source;
    }

    /// <summary>
    /// Returns null when library health is disabled, when the comparison service returns nothing,
    /// or when either unique ID is empty or both are the same test case.
    /// </summary>
    internal RuntimeWebMain.AI.TestCaseReview.TestCaseReviewInput? ResolveDuplicatePair(
        int leftId,
        int rightId,
        string? outputLanguage,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        if (!project.Settings.LibraryHealthEnabled)
            return null;

        var details = SimilarTestCasesService.Compare(project, user, leftId, rightId);
        if (details is null)
            return null;

        // Compare is expected to return the left detail first and the right detail second.
        SimilarTestCaseDetail left = details[0];
        SimilarTestCaseDetail right = details[1];
        if (left.UniqueId == Guid.Empty || right.UniqueId == Guid.Empty || left.UniqueId == right.UniqueId)
            return null;

        string reference = $"test-case:{leftId}";
        // The ID combines both numeric IDs and both GUIDs; for example, left 7 and right 9 give
        // "test-case:7:pair:9:" followed by the two GUIDs as 32 hex digits each.
        string primarySourceId = DuplicatePairSourceId(reference, rightId, left.UniqueId, right.UniqueId);
        // The left case is the primary source and the right case gets a derived ID and a different
        // kind, so both can be told apart in the review.
        TestCaseReviewSource[] sources =
        [
            CreatePairSource(left, primarySourceId, "test_case"),
            CreatePairSource(right, $"{primarySourceId}:duplicate:{rightId}", "test_case_duplicate_candidate"),
        ];
        const string focus = "Compare only these two test cases for functional duplication. "
            + "Describe their concrete similarities and differences and leave the decision to the reviewer.";
        // The display name of the first source serves as the review title and the budget title,
        // and it falls back to the reference when the title is empty.
        TestCaseReviewBudgetedSources budgeted = GarravioTestCaseReviewSourceBudget.Apply(
            project.UniqueIDAsString,
            reference,
            sources[0].DisplayName,
            primarySourceId,
            outputLanguage,
            focus,
            sources.Any(source => source.IsTruncated),
            sources);

        // The object version takes the right test case's GUID in the slot that Resolve fills with
        // the description, so the version differs for each pairing.
        return new RuntimeWebMain.AI.TestCaseReview.TestCaseReviewInput
        {
            ProjectReference = project.UniqueIDAsString,
            TestCaseReference = reference,
            ObjectVersion = RuntimeWebMain.AI.TestCaseReview.TestCaseReviewObjectVersion.Create(
                left.UniqueId,
                left.DateModified,
                sources[0].DisplayName,
                right.UniqueId.ToString("N"),
                budgeted.Sources),
            Title = sources[0].DisplayName,
            PrimarySourceId = primarySourceId,
            OutputLanguage = outputLanguage,
            Focus = focus,
            IsContextTruncated = budgeted.IsContextTruncated,
            Sources = budgeted.Sources,
        };
    }

    /// <summary>
    /// Shared so that other code can rebuild the same primary source ID for a pair; the GUIDs use
    /// the "N" format without hyphens.
    /// </summary>
    internal static string DuplicatePairSourceId(string leftReference, int rightId, Guid leftUniqueId, Guid rightUniqueId)
        => $"{leftReference}:pair:{rightId}:{leftUniqueId:N}:{rightUniqueId:N}";

    /// <summary>
    /// The reference uses the matched test case ID, while the source ID comes from the caller, so
    /// each pair source points back to its own test case.
    /// </summary>
    private TestCaseReviewSource CreatePairSource(SimilarTestCaseDetail detail, string sourceId, string kind)
    {
        string reference = $"test-case:{detail.Match.Id}";
        // Only the title is normalized here; the other fields go through LimitNormalizedText with
        // limits of 900, 900 and 700.
        MaterializedReviewText title = GarravioAiReviewTextMaterializer.NormalizePlainText(detail.Match.Title, 400);
        MaterializedReviewText description = GarravioAiReviewTextMaterializer.LimitNormalizedText(detail.Description, 900);
        MaterializedReviewText steps = GarravioAiReviewTextMaterializer.LimitNormalizedText(detail.Steps, 900);
        MaterializedReviewText expected = GarravioAiReviewTextMaterializer.LimitNormalizedText(detail.Expected, 700);
        // Serialized as JSON with these property names as written, so the review reads labelled
        // fields instead of free text.
        var structuredContent = new
        {
            title = title.Value,
            shortDescription = description.Value,
            firstSteps = steps.Value,
            expectedResults = expected.Value,
            isQuick = detail.IsQuick,
        };
        // Truncation of any of the four text fields marks this source as truncated, which in turn
        // sets the pair's context flag.
        return new TestCaseReviewSource
        {
            SourceId = sourceId,
            DisplayName = string.IsNullOrEmpty(title.Value) ? reference : title.Value,
            SourceKind = kind,
            ProjectReference = project.UniqueIDAsString,
            ObjectReference = reference,
            Content = JsonSerializer.Serialize(structuredContent),
            IsTruncated = title.IsTruncated || description.IsTruncated || steps.IsTruncated || expected.IsTruncated,
        };
    }
}
