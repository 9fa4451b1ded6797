/*
 * Builds read-only knowledge data sets for one project: object permissions, a per-run result
 * history, and quick rows of test case variants and planned variants. Permission reading is
 * limited to administrators and capped at 10,000 entries. The run history gets no data from the
 * managers. It re-reads the "test_run" and "test_result" data sets, parses their field
 * dictionaries back into typed analyzer inputs, and links each result point to its source run
 * item. So the field names used here must match those readers. `Read` maps each entity key to its
 * reader and falls back to `Empty` for unknown keys.
 */
using System.Globalization;

using RuntimeWebMain.AI.History;
using RuntimeWebMain.AI.ProjectKnowledge;

using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using Ralvenor.VoyagerLibrary.Core;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge
{
    /// <summary>
    /// Liest GARRAVIO-Projektobjekte als zusätzlichen Kontext.
    /// </summary>
    public sealed partial class GarravioProjectKnowledgeDataSource : IProjectKnowledgeDataSource, IProjectKnowledgeRelationDataSource
    {
        /// <summary>
        /// When true, the "test_case" entity is read once with the detail flag false and reused
        /// from `testCaseMetadata` on later calls. When false, every call re-reads test cases with
        /// the flag true. The property is init-only, so the mode is fixed after construction.
        /// </summary>
        internal bool TestCaseMetadataOnly { get; init; }

        /// <summary>
        /// Gathers permittable objects from every requirement and test manager into one list,
        /// removes duplicates, then emits one item per permission entry of each object, keyed by
        /// the permission ID.
        /// </summary>
        private ProjectKnowledgeDataSet ReadProjectObjectPermissions(
            CancellationToken cancellationToken)
        {
            // Non-administrators get an empty data set with an explanatory note rather than an
            // exception, so callers can always render a result.
            if (!isAdministrator)
                return AdminOnlyDataSet(
                    "project_object_permission",
                    ProjectKnowledgeLocalization.ProjectObjectPermission);

            // Each manager list passes through `OfType`, so only elements implementing
            // `IPermittableObject` are kept; other elements are silently dropped.
            var objects = new List<IPermittableObject>();
            objects.AddRange(_project.RequirementsManager.GetAllReqFolders()
                .OfType<IPermittableObject>());
            objects.AddRange(_project.RequirementsManager.GetAllReqDocuments()
                .OfType<IPermittableObject>());
            objects.AddRange(_project.RequirementsManager.GetAllReqChaptersDeepFlat()
                .OfType<IPermittableObject>());
            objects.AddRange(_project.TestUnitManager.GetAllTestUnits()
                .OfType<IPermittableObject>());
            objects.AddRange(_project.TestCaseManager
                .GetAllTestCasesDeepFlat(false).OfType<IPermittableObject>());
            objects.AddRange(_project.TestContainerManager.GetAllTestContainersDeepFlat()
                .OfType<IPermittableObject>());
            objects.AddRange(_project.TestPlanManager.GetAllTestPlansDeepFlat()
                .OfType<IPermittableObject>());
            objects.AddRange(_project.TestRunManager.GetAllTestRunsDeepFlat()
                .OfType<IPermittableObject>());
            objects.AddRange(_project.TestRunManager.GetAllPlannedTestUnitsDeepFlat()
                .OfType<IPermittableObject>());
            objects.AddRange(_project.TestRunManager.GetAllPlannedTestCasesDeepFlat()
                .OfType<IPermittableObject>());

            var items = new List<ProjectKnowledgeItem>();
            var truncated = false;

            // Objects are keyed by type and ID, compared case-insensitively, and the first
            // occurrence wins. For example, "TestCase:5" and "testcase:5" count as one object, so
            // its permissions are emitted once. A null `Type` still yields a key such as ":5".
            foreach (var obj in objects.DistinctBy(
                item => $"{item.Type}:{item.ID}",
                StringComparer.OrdinalIgnoreCase))
            {
                // Cancellation is checked once per object, not per permission entry.
                cancellationToken.ThrowIfCancellationRequested();

                // The title falls back from the intelligent title to the readable type, then the
                // raw type, then an empty string. It is computed once and shared by every
                // permission of the object.
                var title = (obj as ITitle)?.TitleIntelligent
                            ?? obj.UserReadableType
                            ?? obj.Type
                            ?? string.Empty;

                foreach (var permission in _project
                             .ObjectPermissionManager
                             .GetPermissionsForObject(obj))
                {
                    // The cap is checked before adding, so at most 10,000 items are stored.
                    // `truncated` is set only when one more permission is actually pending. If the
                    // list ends at exactly 10,000 entries, no truncation note appears.
                    if (items.Count >= 10_000)
                    {
                        truncated = true;
                        break;
                    }

                    // Every permission item links to the project users page, whatever the object
                    // type. Its title reads "<object title> · <group name>".
                    items.Add(Item(
                        "project_object_permission",
                        permission.ID,
                        title + " · " + permission.UserGroupName,
                        _links.ProjectUsers(),
                        new Dictionary<string, object?>
                        {
                            ["id"] = permission.ID,
                            ["objectType"] = obj.Type ?? string.Empty,
                            ["objectId"] = obj.ID,
                            ["objectTitle"] = title,
                            ["groupId"] = permission.UserGroupID,
                            ["groupName"] = permission.UserGroupName,
                            ["permission"] = permission.DisplayAllowedPermissions,
                            ["entail"] = permission.Entail
                        }));
                }

                // Without this second break, the outer loop would keep going after the inner loop
                // stopped at the cap.
                if (truncated)
                    break;
            }

            // The truncation note is attached only when the cap was hit; otherwise notes are null.
            return DataSet(
                "project_object_permission",
                ProjectKnowledgeLocalization.ProjectObjectPermission,
                items,
                _links.ProjectUsers(),
                truncated
                    ? new[]
                    {
                        $"Die Berechtigungsliste wurde auf {10_000} Einträge begrenzt."
                    }
                    : null);
        }
        /// <summary>
        /// Returns no items, a link to the project home page and a fixed note saying the data space
        /// is for project administrators only. The entity key and display name stay those of the
        /// requested entity.
        /// </summary>
        private ProjectKnowledgeDataSet AdminOnlyDataSet(string entity, string displayName) =>
            DataSet(
                entity,
                displayName,
                Array.Empty<ProjectKnowledgeItem>(),
                _links.ProjectHome(),
                new[] { "Dieser Datenraum ist ausschließlich für Projektadministratoren verfügbar." });

        /// <summary>
        /// Both full data sets are read here, so this call costs at least as much as reading
        /// "test_run" and "test_result" separately.
        /// </summary>
        private ProjectKnowledgeDataSet ReadTestRunHistory(CancellationToken cancellationToken)
        {
            var runs = ReadTestRuns(cancellationToken);
            var results = ReadTestResults(cancellationToken);
            // `ToDictionary` throws if two run items parse to the same ID. The dictionary is used
            // later to attach each history point to its run's source.
            var runItems = runs.Items.ToDictionary(
                item => Integer(item, "id"),
                item => item);

            // Missing numeric and boolean fields become 0 and false through `Convert`, so a run
            // without a test plan gets plan ID 0.
            var projectRuns = runItems.Values.Select(item => new ProjectHistoryRun(
                Integer(item, "id"),
                Text(item, "title"),
                Date(item, "startedUtc"),
                Date(item, "completedUtc"),
                Boolean(item, "isFinished"),
                Integer(item, "testPlanId"),
                Integer(item, "testEnvironmentId"))).ToArray();
            // Each result is reduced to its run ID and outcome. One result with an unrecognised
            // outcome code makes `Outcome` throw and aborts the whole history.
            var projectResults = results.Items.Select(item => new ProjectHistoryResult(
                Integer(item, "testRunId"),
                Outcome(item))).ToArray();
            var points = new ProjectHistoryAnalyzer()
                .Analyze(projectRuns, projectResults, cancellationToken);

            // The dictionary lookup throws if the analyzer returns a `TestRunId` that was not
            // among the runs read above.
            var items = points.Select(point => new ProjectKnowledgeItem(
                new Dictionary<string, object?>
                {
                    ["id"] = point.TestRunId,
                    ["title"] = point.Title,
                    ["startedUtc"] = point.StartedUtc,
                    ["completedUtc"] = point.CompletedUtc,
                    ["historyUtc"] = point.HistoryUtc,
                    ["isFinished"] = point.IsFinished,
                    ["testPlanId"] = point.TestPlanId,
                    ["testEnvironmentId"] = point.TestEnvironmentId,
                    ["totalResultCount"] = point.TotalResultCount,
                    ["successfulCount"] = point.SuccessfulCount,
                    ["partiallySuccessfulCount"] = point.PartiallySuccessfulCount,
                    ["failedCount"] = point.FailedCount,
                    ["notTestedCount"] = point.NotTestedCount,
                    ["successRatePercent"] = point.SuccessRatePercent,
                    ["partialRatePercent"] = point.PartialRatePercent,
                    ["failureRatePercent"] = point.FailureRatePercent,
                    ["dataCompletenessPercent"] = point.DataCompletenessPercent
                },
                runItems[point.TestRunId].Source)).ToArray();

            // The project's unique ID is used as the owner, and the history note is always
            // attached, even when there are no points.
            return new ProjectKnowledgeDataSet(
                "test_run_history",
                ProjectKnowledgeLocalization.TestRunHistory,
                _project.UniqueIDAsString,
                items,
                runs.CollectionSource,
                new[] { ProjectKnowledgeLocalization.HistoryNote });
        }

        /// <summary>
        /// Parsing ignores case, so "failed" and "Failed" both match. `IsDefined` rejects numeric
        /// strings such as "42", which `Enum.TryParse` would otherwise accept as an undefined
        /// value.
        /// </summary>
        private static ProjectHistoryOutcome Outcome(ProjectKnowledgeItem item)
        {
            var text = Text(item, "outcomeModeCode");
            if (!Enum.TryParse(text, true, out ProjectHistoryOutcome value) ||
                !Enum.IsDefined(value))
                throw new InvalidOperationException(
                    "Die Ergebniskategorie ist für die Historie ungültig.");
            return value;
        }

        /// <summary>
        /// A missing field yields 0. A numeric string like "12" yields 12. A non-numeric string
        /// throws `FormatException`.
        /// </summary>
        private static long Integer(ProjectKnowledgeItem item, string field) =>
            Convert.ToInt64(
                item.Values.GetValueOrDefault(field),
                CultureInfo.InvariantCulture);

        /// <summary>
        /// A missing field yields false. Strings must read "True" or "False", in any case, or
        /// conversion throws.
        /// </summary>
        private static bool Boolean(ProjectKnowledgeItem item, string field) =>
            Convert.ToBoolean(
                item.Values.GetValueOrDefault(field),
                CultureInfo.InvariantCulture);

        /// <summary>
        /// Missing values become an empty string. Numbers and dates are formatted with the
        /// invariant culture.
        /// </summary>
        private static string Text(ProjectKnowledgeItem item, string field) =>
            Convert.ToString(
                item.Values.GetValueOrDefault(field),
                CultureInfo.InvariantCulture) ?? string.Empty;

        /// <summary>
        /// Only `DateTime` and `DateTimeOffset` values are accepted. A `DateTime` with unspecified
        /// kind is treated as local time by `ToUniversalTime`. Strings or other types throw rather
        /// than being parsed.
        /// </summary>
        private static DateTime? Date(ProjectKnowledgeItem item, string field) =>
            item.Values.GetValueOrDefault(field) switch
            {
                null => null,
                DateTime value => value.ToUniversalTime(),
                DateTimeOffset value => value.UtcDateTime,
                _ => throw new InvalidOperationException(
                    $"Das Historienfeld „{field}“ ist kein Zeitpunkt.")
            };

        /// <summary>
        /// Collects library quick rows first, then planned quick rows, into one list. Variants
        /// whose parent test case or planned test case is null are skipped entirely.
        /// </summary>
        private ProjectKnowledgeDataSet ReadQuickRows(CancellationToken cancellationToken)
        {
            var items = new List<ProjectKnowledgeItem>();
            // One controller per call decides visibility. Library variants have no administrator
            // bypass; only `CanViewTestCase` decides.
            var caseController = new TestCaseTreeController(_project, _user);
            foreach (var variant in _project.TestCaseManager.GetAllTestCaseVariants()
                         .Where(variant => variant.TestCase != null
                             && caseController.CanViewTestCase(variant.TestCase)))
                foreach (var row in variant.QuickRows)
                {
                    // Cancellation is checked per row, so variants without rows are passed over
                    // without a check.
                    cancellationToken.ThrowIfCancellationRequested();
                    // The "library:" prefix keeps library and planned rows distinct in the data
                    // set even when their numeric row IDs are equal.
                    items.Add(QuickRowItem(
                        $"library:{row.ID}",
                        row.ID,
                        "library",
                        "test_case_variant",
                        variant.ID,
                        variant.TitleIntelligent ?? string.Empty,
                        FormatCells(row.Cells.Select(cell => (
                            cell.QuickStyleField?.Name,
                            cell.ValueRaw ?? cell.Value))),
                        _links.TestCase(variant.TestCase.ID)));
                }

            // Planned variants are visible to administrators unconditionally, and to others only
            // if `CanViewPlannedTestCase` allows.
            var plannedController = new PlannedTestCaseTreeController(_project, _user);
            foreach (var variant in _project.TestRunManager.GetAllPlannedTestCaseVariants()
                         .Where(variant => variant.PlannedTestCase != null
                             && (isAdministrator || plannedController
                                 .CanViewPlannedTestCase(variant.PlannedTestCase))))
                foreach (var row in variant.PlannedQuickRows)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // A planned case without a test run links to the general plans and runs page
                    // instead of a specific run.
                    var run = variant.PlannedTestCase?.TestRun;
                    items.Add(QuickRowItem(
                        $"planned:{row.ID}",
                        row.ID,
                        "planned",
                        "planned_test_case_variant",
                        variant.ID,
                        variant.TitleIntelligent ?? string.Empty,
                        FormatCells(row.PlannedCells.Select(cell => (
                            cell.QuickStyleField?.Name,
                            cell.ValueRaw ?? cell.Value))),
                        run is null ? _links.TestPlansAndRuns() : _links.TestRun(run.ID)));
                }

            // No notes are attached, and the collection link is the project home page.
            return DataSet("quick_row", ProjectKnowledgeLocalization.QuickRow, items, _links.ProjectHome());
        }

        /// <summary>
        /// Builds one "quick_row" item. When the formatted values are blank, the title falls back
        /// to a row label; row 7 becomes "Quick-Zeile 7". Otherwise the title is the full
        /// multi-line value text.
        /// </summary>
        private ProjectKnowledgeItem QuickRowItem(
            string id,
            int rowId,
            string scope,
            string parentType,
            int parentId,
            string parentTitle,
            string values,
            string url) => Item(
                "quick_row",
                id,
                string.IsNullOrWhiteSpace(values)
                    ? "Quick-Zeile " + rowId.ToString(CultureInfo.InvariantCulture)
                    : values,
                url,
                new Dictionary<string, object?>
                {
                    ["id"] = id,
                    ["rowId"] = rowId,
                    ["scope"] = scope,
                    ["values"] = values,
                    ["parentType"] = parentType,
                    ["parentId"] = parentId,
                    ["parentTitle"] = parentTitle
                });

        /// <summary>
        /// Produces one "Name: Value" line per cell, joined by `Environment.NewLine`. Null parts
        /// become empty, so a cell with no field name and value "x" gives ": x". An empty cell
        /// sequence gives an empty string. Callers pass `ValueRaw` in preference to `Value`.
        /// </summary>
        private static string FormatCells(
            IEnumerable<(string? Name, string? Value)> cells) =>
            string.Join(Environment.NewLine, cells
                .Select(cell => (cell.Name ?? string.Empty) + ": "
                    + (cell.Value ?? string.Empty)));
        /// <summary>
        /// Entity keys are matched exactly, including case. Any key not listed returns
        /// `Empty(entity)` instead of throwing. Only "test_case" in metadata mode is cached; every
        /// other key reads fresh data on each call.
        /// </summary>
        public ProjectKnowledgeDataSet Read(string entity, CancellationToken cancellationToken) => entity switch
        {
            "project" => ReadProject(),
            "requirement_folder" => ReadRequirementFolders(cancellationToken),
            "requirement_document" => ReadRequirementDocuments(cancellationToken),
            "requirement" => ReadRequirements(cancellationToken),
            "test_unit" => ReadTestUnits(cancellationToken),
            "test_case" => TestCaseMetadataOnly
                ? testCaseMetadata ?? (testCaseMetadata = ReadTestCases(cancellationToken, false))
                : ReadTestCases(cancellationToken, true),
            "test_case_variant" => ReadTestCaseVariants(cancellationToken),
            "test_container" => ReadTestContainers(cancellationToken),
            "test_plan" => ReadTestPlans(cancellationToken),
            "test_environment_policy" => ReadTestEnvironmentPolicy(),
            "predefined_test_environment" => ReadPredefinedTestEnvironments(cancellationToken),
            "test_environment" => ReadTestEnvironments(cancellationToken),
            "test_run" => ReadTestRuns(cancellationToken),
            "test_run_history" => ReadTestRunHistory(cancellationToken),
            "test_case_history" => ReadTestCaseHistory(cancellationToken),
            "test_failure_cluster" => ReadTestFailureClusters(cancellationToken),
            "test_failure_recurrence" => ReadTestFailureRecurrences(cancellationToken),
            "release_risk_signal" => ReadReleaseRiskSignals(cancellationToken),
            "release_risk_counterfactual" => ReadReleaseRiskCounterfactuals(cancellationToken),
            "blind_spot_signal" => ReadBlindSpotSignals(cancellationToken),
            "release_context" => ReadReleaseContexts(cancellationToken),
            "change_manifest" => ReadChangeManifests(cancellationToken),
            "change_mapping" => ReadChangeMappings(cancellationToken),
            "change_impact" => ReadChangeImpacts(cancellationToken),
            "planned_test_unit" => ReadPlannedTestUnits(cancellationToken),
            "planned_test_case" => ReadPlannedTestCases(cancellationToken),
            "planned_test_case_variant" => ReadPlannedTestCaseVariants(cancellationToken),
            "test_result_definition" => ReadTestResultDefinitions(cancellationToken),
            "test_result" => ReadTestResults(cancellationToken),
            "test_result_detail" => ReadTestResultDetails(cancellationToken),
            "custom_attribute" => ReadCustomAttributes(cancellationToken),
            "quick_row" => ReadQuickRows(cancellationToken),
            "defect_link" => ReadDefectLinks(cancellationToken),
            "review" => ReadReviews(cancellationToken),
            "dependency" => ReadDependencies(cancellationToken),
            "test_case_dependency" => ReadTestCaseDependencies(cancellationToken),
            "change_log" => ReadChangeLog(cancellationToken),
            "project_user" => ReadProjectUsers(cancellationToken),
            "project_user_group" => ReadProjectUserGroups(cancellationToken),
            "project_configuration" => ReadProjectConfiguration(),
            "email_template" => ReadEmailTemplates(cancellationToken),
            "project_object_permission" => ReadProjectObjectPermissions(cancellationToken),
            "project_search_result" => ReadProjectSearchResults(cancellationToken),
            "attachment" => ReadAttachments(cancellationToken),
            _ => Empty(entity)
        };
    }
}
