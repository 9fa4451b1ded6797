/*
 * Builds change-impact reports for a requirement chapter or a reusable test-step block, and pages
 * the list of sources a user may pick from. Analyze validates the request and the user, then
 * resolves the source into an AnalysisContext. For a requirement that context holds linked
 * test-case and planned-case IDs; for a reusable block it holds revision pins read from the
 * block's sections. It then streams library rows and open planned rows through lazy iterators, and
 * filters, sorts and pages them. A single ReadAccess instance caches permission checks and owns a
 * review transaction, so every row is materialized before it is disposed.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.ChangeImpact;

using Permissions;
using Projects;
using Projects.ReleaseContexts.Acceptance;
using Requirements.Models;
using Requirements.TreeControllers;
using TestPlansAndRuns.PlannedTestCases;
using TestPlansAndRuns.TreeControllers;
using TestUnitsAndCases.TestCases;
using TestUnitsAndCases.TreeControllers;
using TestUnitsAndCases.Versioning;

public static class ChangeImpactService
{
    // Inspect a current requirement or reusable-step revision and return read-safe impacted library/run/retest contexts.
    public static ChangeImpactReport Analyze(
        Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        ChangeImpactRequest request,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        Validate(request.SourceType, request.Query, request.Skip, request.Take);
        // Because && binds tighter than ||, three cases are rejected: an unknown context, a
        // baseline on a non-requirement source, and an explicit empty baseline GUID.
        if (request.Context is not null && request.Context is not "library" and not "template" and not "open-run" and not "open-retest"
            || (request.SourceType != "requirement" && request.BaselineID != null) || request.BaselineID == Guid.Empty)
            throw Error("Invalid");
        CheckUser(project, user, cancellationToken);

        using var access = new ReadAccess(project, user);
        AnalysisContext ctx = request.SourceType == "requirement"
            ? RequirementContext(project, user, request, access, cancellationToken)
            : ReusableContext(project, user, request, access);
        // Requirement contexts keep the empty default PinIndex; only reusable blocks need section
        // pins to compute channels.
        if (request.SourceType == "reusable-step") ctx = ctx with { Pins = ReadPins(project, ctx.Source.SourceID, cancellationToken) };

        IEnumerable<ChangeImpactRow> library = request.Context is null or "library"
            ? LibraryRows(project, user, ctx, access, cancellationToken)
            : Array.Empty<ChangeImpactRow>();
        // For the template, open-run and open-retest contexts all planned rows are produced, and
        // the Where below keeps just the requested one.
        IEnumerable<ChangeImpactRow> planned = request.Context == "library"
            ? Array.Empty<ChangeImpactRow>()
            : PlannedRows(project, user, ctx, access, cancellationToken);

        // Taking Take + 1 rows shows whether another page exists without counting everything; for
        // example, Take 50 fetching 51 rows returns 50 with HasMore true.
        var all = library.Concat(planned)
            .Where(row => request.Context is null || row.Context == request.Context)
            .Where(row => Matches(request.Query, row.Title, row.VariantTitle, row.PlanTitle, row.RunTitle))
            .OrderBy(row => row.Context, StringComparer.Ordinal)
            .ThenBy(row => row.Title, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(row => row.VariantTitle, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(row => row.TestCaseID).ThenBy(row => row.TestCaseVariantID)
            .ThenBy(row => row.PlannedTestCaseID).ThenBy(row => row.PlannedTestCaseVariantID)
            .Skip(request.Skip).Take(request.Take + 1).ToArray();
        cancellationToken.ThrowIfCancellationRequested();
        return new ChangeImpactReport(DateTime.UtcNow, ctx.Source, all.Take(request.Take).ToArray(),
            request.Skip, request.Take, all.Length > request.Take);
    }

    private static void Validate(string type, string? query, int skip, int take)
    {
        // Limits: query up to 200 characters, skip from 0 to 100000, take from 1 to 200; anything
        // else raises an Invalid error.
        bool valid = (type == "requirement" || type == "reusable-step") && (query is null || query.Length <= 200)
            && skip is >= 0 and <= 100_000 && take is >= 1 and <= 200;
        if (!valid) throw Error("Invalid");
    }

    /// <summary>
    /// A null or whitespace query matches every row; otherwise the trimmed query must occur,
    /// ignoring case, in at least one non-null value.
    /// </summary>
    private static bool Matches(string? query, params string?[] values) =>
        string.IsNullOrWhiteSpace(query) || values.Any(value => value is not null && value.Contains(query.Trim(), StringComparison.CurrentCultureIgnoreCase));

    private static void CheckUser(Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User? user, CancellationToken cancellation)
    {
        cancellation.ThrowIfCancellationRequested();
        // Rejects a null user, a user bound to a different Project instance, a non-positive ID, or
        // a user whose IsActive column is false.
        if (user is null || !ReferenceEquals(user.Project, project) || user.ID <= 0 ||
            Convert.ToBoolean(project.DataQuerier.ExecuteValue($"SELECT [IsActive] FROM [Users] WHERE [ID]={user.ID}")) == false)
            throw Error("Forbidden");
    }

    private static int ChapterID(string value)
    {
        // NumberStyles.None accepts only plain digits, so "42" passes while " 42", "+42" and "-1"
        // fail, as does "0" through the positive check.
        if (!int.TryParse(value, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int id) || id <= 0) throw Error("Invalid");
        return id;
    }

    private static ChangeImpactException Error(string code, Exception? inner = null) => new(code, inner);

    /// <summary>
    /// One section revision of a block; Steps and Expected record whether that section has
    /// non-empty content in the matching column pair.
    /// </summary>
    private sealed record Pin(int Revision, bool Steps, bool Expected);
    private sealed record PinIndex(Dictionary<int, Pin[]> Library, Dictionary<int, Pin[]> Planned);
    /// <summary>
    /// Revisions are the sorted distinct revisions that reach a variant; the Inherited flags are
    /// set when those pins come through the primary variant instead of the variant itself.
    /// </summary>
    private sealed record Channels(int[] Revisions, bool Steps, bool Expected, bool InheritedSteps, bool InheritedExpected);

    /// <summary>
    /// Each section row can feed a library test-case variant, a planned variant, both or neither,
    /// depending on which ID columns hold positive values.
    /// </summary>
    private static PinIndex ReadPins(Project project, string blockID, CancellationToken cancellation)
    {
        var library = new Dictionary<int, List<Pin>>();
        var planned = new Dictionary<int, List<Pin>>();
        foreach (System.Data.DataRow row in project.DataQuerier.ExecuteTable(
            "SELECT * FROM [ReusableTestStepSections] WHERE [BlockID]=@ID",
            project.DataQuerier.CreateParameterCollection(((Ralvenor.VoyagerLibrary.Core.Data.Abstract.IAdoNetParameterCreator)project.DataQuerier).CreateParameter("@ID", blockID))).Rows)
        {
            cancellation.ThrowIfCancellationRequested();
            var pin = new Pin(Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldInteger(row["Revision"]),
                SectionHasText(row, "Steps"), SectionHasText(row, "Expected"));
            IndexPin(library, "TestCaseVariantID", row, pin);
            IndexPin(planned, "RunnableTestCaseVariantID", row, pin);
        }
        return new(library.ToDictionary(pair => pair.Key, pair => pair.Value.ToArray()),
            planned.ToDictionary(pair => pair.Key, pair => pair.Value.ToArray()));
        // A section counts as having text if either its Html or its Raw column is non-empty
        // according to the HTML helper.
        static bool SectionHasText(System.Data.DataRow value, string name) =>
            !SybeNix.Runtime.Code.Helper.SybeNixHtmlHelper.IsHtmlEmpty(Convert.ToString(value[name + "Html"])!)
            || !SybeNix.Runtime.Code.Helper.SybeNixHtmlHelper.IsHtmlEmpty(Convert.ToString(value[name + "Raw"])!);
        static void IndexPin(Dictionary<int, List<Pin>> index, string column, System.Data.DataRow value, Pin pin)
        {
            int variantID = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldInteger(value[column]);
            // Non-positive IDs are skipped, so the indexes only hold positive keys and a lookup
            // with ID 0 in ChannelsFor finds nothing.
            if (variantID <= 0) return;
            if (!index.TryGetValue(variantID, out var list)) index[variantID] = list = new List<Pin>();
            list.Add(pin);
        }
    }

    /// <summary>
    /// Duplicates are removed and the values sorted, so [5,3,5] gives "3,5"; an empty input gives
    /// "0", which keeps the SQL IN list non-empty.
    /// </summary>
    private static string IDs(IEnumerable<int> values) => string.Join(",", values.Distinct().Order().DefaultIfEmpty(0));

    private static Channels PlannedChannels(PlannedTestCaseVariant variant, PinIndex pins)
    {
        // Steps come from the variant itself when it owns them, from the planned case's primary
        // variant when inherited, and otherwise from ID 0, which has no pins.
        int stepsID = variant.HasOwnManagedTestSteps ? variant.ID : variant.HasManagedTestSteps ? variant.PlannedTestCase.PrimaryVariant.ID : 0;
        int expectedID = variant.HasOwnManagedExpectedResults ? variant.ID : variant.HasManagedExpectedResults ? variant.PlannedTestCase.PrimaryVariant.ID : 0;
        return ChannelsFor(pins.Planned, variant.ID, stepsID, expectedID);
    }

    private static IEnumerable<ChangeImpactRow> PlannedRows(Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        AnalysisContext context, ReadAccess access, CancellationToken cancellation)
    {
        var cases = new PlannedTestCaseTreeController(project, user);
        var plans = new TestPlanTreeController(project, user);
        var runs = new TestRunTreeController(project, user);
        var library = new TestCaseTreeController(project, user);
        var planCache = new Dictionary<int, TestPlansAndRuns.TestPlans.TestPlan>();
        var runCache = new Dictionary<int, TestPlansAndRuns.TestRuns.TestRun>();
        var caseCache = new Dictionary<int, TestCase>();
        var sourceVariants = new Dictionary<int, HashSet<int>>();
        // Every run listed in RetestRunProvenance is treated as a retest, which decides between
        // open-retest and open-run below.
        var retests = project.DataQuerier.ExecuteTable("SELECT [TestRunID] FROM [RetestRunProvenance]")
            .Rows.Cast<System.Data.DataRow>().Select(row => Convert.ToInt32(row["TestRunID"])).ToHashSet();
        string filter = context.Source.SourceType == "requirement"
            ? $"(p.[TestCaseID] IN ({IDs(context.CurrentCases.Union(context.BaselineCases))}) OR p.[ID] IN ({IDs(context.DirectPlannedCases)}))"
            : $"EXISTS (SELECT v.[ID] FROM [RunnableTestCaseVariants] v WHERE v.[RunnableTestCaseID]=p.[ID] AND v.[ID] IN ({IDs(context.Pins.Planned.Keys)}))";
        // Planned cases outside a run (TestRunID null or 0) are kept, as are those in runs whose
        // State is not Finished.
        string sql = "SELECT p.* FROM [RunnableTestCases] p WHERE " + filter
            + " AND (p.[TestRunID] IS NULL OR p.[TestRunID]=0 OR EXISTS (SELECT r.[ID] FROM [TestRuns] r WHERE r.[ID]=p.[TestRunID] AND r.[State]<>'Finished'))";
        foreach (var planned in project.TestRunManager.GetPlannedTestCases(sql))
        {
            cancellation.ThrowIfCancellationRequested();
            if (!cases.CanViewPlannedTestCase(planned) || !access.CanRead(planned)) continue;
            // Plans, runs and source cases are cached by ID, including null lookups, so repeated
            // planned cases in one plan or run query the managers once.
            if (!planCache.TryGetValue(planned.TestPlanID, out var plan)) planCache[planned.TestPlanID] = plan = project.TestPlanManager.GetTestPlanByID(planned.TestPlanID);
            if (plan is null || plan.ID <= 0 || !plans.CanViewTestPlan(plan) || !access.CanRead(plan)) continue;
            TestPlansAndRuns.TestRuns.TestRun? run = null;
            if (!planned.IsTemplateContext && !runCache.TryGetValue(planned.TestRunID, out run)) runCache[planned.TestRunID] = run = project.TestRunManager.GetTestRunByID(planned.TestRunID);
            // The database filter is checked again on the loaded run: missing, finished or
            // unviewable runs are skipped for non-template planned cases.
            if (!planned.IsTemplateContext && (run is null || run.ID <= 0 || run.State == TestPlansAndRuns.TestRuns.TestRunState.Finished || !runs.CanViewTestRun(run) || !access.CanRead(run))) continue;
            bool requirement = context.Source.SourceType == "requirement";
            bool direct = context.DirectPlannedCases.Contains(planned.ID);
            string? viaLibrary = RequirementRelationship(context, planned.TestCaseID);
            // In requirement mode a planned case must be directly chained or come from a current
            // or baseline test case; a direct link wins when naming the relationship.
            if (requirement && !direct && viaLibrary is null) continue;
            if (!caseCache.TryGetValue(planned.TestCaseID, out var sourceCase)) caseCache[planned.TestCaseID] = sourceCase = project.TestCaseManager.GetTestCaseByID(planned.TestCaseID);
            // An unreadable or missing source test case still yields rows, but with test case ID 0
            // and no highlighted variant.
            bool sourceVisible = sourceCase is not null && sourceCase.ID > 0 && library.CanViewTestCase(sourceCase) && access.CanRead(sourceCase);
            if (sourceVisible && !sourceVariants.ContainsKey(sourceCase!.ID)) sourceVariants[sourceCase.ID] = sourceCase.Variants.Select(item => item.ID).ToHashSet();
            foreach (var variant in planned.Variants)
            {
                cancellation.ThrowIfCancellationRequested();
                var ch = requirement ? new(Array.Empty<int>(), false, false, false, false) : PlannedChannels(variant, context.Pins);
                // For reusable blocks, variants that no pinned section reaches are dropped;
                // requirement rows carry empty channels instead.
                if (!requirement && ch.Revisions.Length == 0) continue;
                bool highlight = sourceVisible && sourceVariants[sourceCase!.ID].Contains(variant.TestCaseVariantID);
                // run is non-null at this point for non-template rows, since the earlier check
                // skipped any row without a loaded run.
                yield return new(planned.IsTemplateContext ? "template" : retests.Contains(run!.ID) ? "open-retest" : "open-run",
                    sourceVisible ? sourceCase!.ID : 0, highlight ? variant.TestCaseVariantID : 0, planned.ID, variant.ID,
                    plan.ID, run?.ID ?? 0, planned.TestCaseTitle ?? "", variant.TitleLong ?? "", plan.TitleIntelligent ?? "",
                    run?.Title ?? "", requirement ? direct ? "direct-current" : "through-library-" + viaLibrary : "snapshot",
                    ch.Revisions, ch.InheritedSteps, ch.InheritedExpected, ch.Steps, ch.Expected, planned.HasFrozenLibraryDefinition);
            }
        }
    }

    private static Channels LibraryChannels(TestCaseVariant variant, PinIndex pins)
    {
        int stepsID = variant.HasOwnManagedTestSteps ? variant.ID : variant.HasManagedTestSteps ? variant.TestCase.PrimaryVariant.ID : 0;
        int expectedID = variant.HasOwnManagedExpectedResults ? variant.ID : variant.HasManagedExpectedResults ? variant.TestCase.PrimaryVariant.ID : 0;
        return ChannelsFor(pins.Library, variant.ID, stepsID, expectedID);
    }

    private static Channels ChannelsFor(Dictionary<int, Pin[]> pins, int id, int stepsID, int expectedID)
    {
        // Example: variant 7 inherits steps from primary 3, with pins[3] = [(2, steps), (4,
        // steps)], and owns expected results pins[7] = [(4, expected)]. This gives Revisions
        // [2,4], both Steps and Expected true, InheritedSteps true because 3 differs from 7, and
        // InheritedExpected false.
        var sections = pins.GetValueOrDefault(stepsID, Array.Empty<Pin>()).Where(pin => pin.Steps).ToArray();
        var expected = pins.GetValueOrDefault(expectedID, Array.Empty<Pin>()).Where(pin => pin.Expected).ToArray();
        int[] revisions = sections.Concat(expected).Select(pin => pin.Revision).Distinct().Order().ToArray();
        return new(revisions, sections.Length > 0, expected.Length > 0, sections.Length > 0 && stepsID != id, expected.Length > 0 && expectedID != id);
    }

    private static IEnumerable<ChangeImpactRow> LibraryRows(Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        AnalysisContext context, ReadAccess access, CancellationToken cancellation)
    {
        var rights = new TestCaseTreeController(project, user);
        // The requirement filter matches library cases linked now or in the baseline; the reusable
        // filter matches cases with at least one variant in the pin index.
        string filter = context.Source.SourceType == "requirement"
            ? "c.[ID] IN (" + IDs(context.CurrentCases.Union(context.BaselineCases)) + ")"
            : "EXISTS (SELECT v.[ID] FROM [TestCaseVariants] v WHERE v.[TestCaseID]=c.[ID] AND v.[ID] IN (" + IDs(context.Pins.Library.Keys) + "))";
        var table = project.DataQuerier.ExecuteTable("SELECT c.* FROM [TestCases] c WHERE " + filter);
        foreach (System.Data.DataRow item in table.Rows)
        {
            cancellation.ThrowIfCancellationRequested();
            var testCase = project.TestCaseManager.LoadObjectFromRow<TestCase>(item);
            if (!rights.CanViewTestCase(testCase) || !access.CanRead(testCase)) continue;
            bool requirement = context.Source.SourceType == "requirement";
            string? relationship = RequirementRelationship(context, testCase.ID);
            // Cases linked neither currently nor in the baseline are skipped; for reusable blocks
            // the relationship is null and the row is labeled "current".
            if (requirement && relationship is null) continue;
            foreach (var variant in testCase.Variants)
            {
                cancellation.ThrowIfCancellationRequested();
                var ch = requirement ? new(Array.Empty<int>(), false, false, false, false) : LibraryChannels(variant, context.Pins);
                if (!requirement && ch.Revisions.Length == 0) continue;
                // Library rows carry zeros for the planned case, plan and run fields and are never
                // reported as frozen.
                yield return new("library", testCase.ID, variant.ID, 0, 0, 0, 0, testCase.TitleIntelligent ?? "", variant.TitleLong ?? "", "", "",
                    relationship ?? "current", ch.Revisions, ch.InheritedSteps, ch.InheritedExpected, ch.Steps, ch.Expected, false);
            }
        }
    }

    private static string? RequirementRelationship(AnalysisContext context, int id)
    {
        bool current = context.CurrentCases.Contains(id), baseline = context.BaselineCases.Contains(id);
        // Returns null when the test case is in neither set, which callers treat as unrelated in
        // requirement mode.
        return current && baseline ? "current-and-baseline" : current ? "current" : baseline ? "baseline" : null;
    }

    /// <summary>
    /// Caches one permission answer per object type and ID for the lifetime of one request,
    /// checking every object through a single review transaction.
    /// </summary>
    private sealed class ReadAccess : IDisposable
    {
        private readonly Project project;
        private readonly SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user;
        private readonly SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseReviewTransaction transaction;
        private readonly Dictionary<string, bool> permissions = new(StringComparer.Ordinal);
        public ReadAccess(Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user)
        { this.project = project; this.user = user; transaction = new(this.project); }
        internal bool CanRead(IPermittableObject? item)
        {
            // Null objects and non-positive IDs are never readable, so a failed lookup such as a
            // missing test unit is simply skipped.
            if (item is null || item.ID <= 0) return false;
            string key = item.Type + ":" + item.ID;
            if (!permissions.TryGetValue(key, out bool allowed))
                permissions[key] = allowed = project.ObjectPermissionManager.HasReusableStepPermission(transaction, user, item, false);
            return allowed;
        }
        public void Dispose() => transaction.Dispose();
    }

    /// <summary>
    /// Pages the sources a user may analyze, using the same validation, user check and Take + 1
    /// paging as Analyze.
    /// </summary>
    public static ChangeImpactSourceOptionsPage GetSourceOptions(
        Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        ChangeImpactSourceOptionsRequest request,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        Validate(request.SourceType, request.Query, request.Skip, request.Take);
        CheckUser(project, user, cancellationToken);

        using var access = new ReadAccess(project, user);
        IEnumerable<ChangeImpactSourceOption> visit()
        {
            if (request.SourceType == "requirement")
            {
                // With requirements disabled, the requirement option list is empty instead of an
                // error, unlike RequirementContext.
                if (!project.Settings.RequirementsEnabled) yield break;
                var rights = new ReqChapterTreeController(project, user);
                foreach (var chapter in project.RequirementsManager.GetAllReqChaptersDeepFlat())
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (!rights.CanViewChapter(chapter) || !access.CanRead(chapter)) continue;
                    yield return new("requirement", chapter.ID.ToString(System.Globalization.CultureInfo.InvariantCulture), ((ITitle)chapter).TitleIntelligent ?? "", false);
                }
            }
            else
            {
                var table = project.DataQuerier.ExecuteTable(
                    "SELECT [ID],[Title],[Archived],[TestUnitID] FROM [ReusableTestStepBlocks]");
                foreach (System.Data.DataRow row in table.Rows)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var unit = project.TestUnitManager.GetTestUnitByID(System.Convert.ToInt32(row["TestUnitID"]));
                    // Blocks are listed only when their owning test unit is readable; archived
                    // blocks are included and flagged.
                    if (!access.CanRead(unit)) continue;
                    yield return new("reusable-step", System.Convert.ToString(row["ID"])!,
                        System.Convert.ToString(row["Title"])!,
                        Convert.ToBoolean(row["Archived"]));
                }
            }
        }

        var all = visit()
            .Where(item => Matches(request.Query, item.Title))
            .OrderBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(item => item.SourceID, StringComparer.Ordinal)
            .Skip(request.Skip).Take(request.Take + 1).ToArray();
        return new(all.Take(request.Take).ToArray(), request.Skip, request.Take, all.Length > request.Take);
    }

    private static AnalysisContext ReusableContext(Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        ChangeImpactRequest request, ReadAccess access)
    {
        // SourceID must parse as a GUID and is passed on in canonical "D" form.
        if (!Guid.TryParse(request.SourceID, out var blockID)) throw Error("Invalid");
        try
        {
            var block = SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps.ReusableTestStepService.Get(project, user, blockID.ToString("D"));
            if (!access.CanRead(project.TestUnitManager.GetTestUnitByID(block.TestUnitID))) throw Error("Forbidden");
            // Reusable contexts have no case sets; the revision is the block's current one and the
            // comparison is always "revision-pins".
            return new(new("reusable-step", block.ID, block.Title, block.Archived, block.CurrentRevision, null, "revision-pins"), new(), new(), new());
        }
        catch (SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps.ReusableTestStepException ex)
        { throw Error(ex.Code, ex); }
    }

    private static AnalysisContext RequirementContext(Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        ChangeImpactRequest request, ReadAccess access, CancellationToken cancellation)
    {
        if (!project.Settings.RequirementsEnabled) throw Error("Forbidden");
        int id = ChapterID(request.SourceID);
        var item = project.RequirementsManager.GetChapterByID(id) ?? throw Error("NotFound");
        if (!new ReqChapterTreeController(project, user).CanViewChapter(item) || !access.CanRead(item)) throw Error("Forbidden");
        // Chained test cases form the current set; chained planned cases are the direct links used
        // by PlannedRows.
        var chained = SybeNix.Runtime.Code.BusinessLogic.Chaining.ChainingManager.GetChainedItems(item, true);
        var current = chained.OfType<TestCase>().Select(item => item.ID).ToHashSet();
        var intents = chained.OfType<PlannedTestCase>().Select(item => item.ID).ToHashSet();
        var baseline = new HashSet<int>();
        string comparison = "not-compared";
        if (request.BaselineID is Guid baselineID)
        {
            cancellation.ThrowIfCancellationRequested();
            try
            {
                var snapshot = SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines.LibraryBaselineService.Get(project, user, baselineID);
                var difference = SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines.LibraryBaselineService.CompareCurrent(project, user, baselineID);
                // SingleOrDefault throws if the snapshot holds the chapter more than once.
                var chapter = snapshot.Items.SingleOrDefault(item => item.ObjectType == "ReqChapters" && item.ObjectID == id);
                // A chapter missing from the baseline gives "not-in-baseline" and an empty
                // baseline set; otherwise the comparison says whether the chapter appears among
                // the differences.
                comparison = chapter is null ? "not-in-baseline"
                    : difference.Items.Any(item => item.ObjectType == "ReqChapters" && item.ObjectID == id) ? "changed" : "unchanged";
                if (chapter is not null)
                {
                    var content = Newtonsoft.Json.JsonConvert.DeserializeObject<SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines.LibraryBaselineItemContent>(chapter.ContentJson) ?? throw Error("Invalid");
                    // The baseline set is the test cases the chapter linked when the snapshot was
                    // taken, so cases unlinked since then still appear with a "baseline"
                    // relationship.
                    baseline.UnionWith(content.LinkedTestCases.Select(link => link.ID));
                }
            }
            catch (SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines.LibraryBaselineException ex) { throw Error(ex.Code, ex); }
        }
        cancellation.ThrowIfCancellationRequested();
        return new(new("requirement", id.ToString(System.Globalization.CultureInfo.InvariantCulture), ((ITitle)item).TitleIntelligent ?? "", false, null,
            request.BaselineID, comparison), current, baseline, intents);
    }

    /// <summary>
    /// Pins is settable so Analyze can attach a reusable block's pins with a with-expression after
    /// the context is built.
    /// </summary>
    private sealed record AnalysisContext(ChangeImpactSource Source, HashSet<int> CurrentCases, HashSet<int> BaselineCases, HashSet<int> DirectPlannedCases)
    { internal PinIndex Pins { get; set; } = new(new(), new()); }
}
