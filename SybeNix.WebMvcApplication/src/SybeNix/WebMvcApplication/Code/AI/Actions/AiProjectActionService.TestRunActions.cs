/*
 * Validates JSON action arguments, fingerprints a test run's stored state, and routes test-run
 * action ids to paired prepare and commit handlers. IsTestRunWrite recognises the test-run write
 * ids. PrepareTestRunAction sends an id with its arguments to a handler that returns a preview
 * handle. CommitTestRunAction sends the same id with the resulting draft to the matching commit
 * handler. The service objects are static readonly fields, so each is created once per type and
 * shared by every instance and call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;
using Newtonsoft.Json.Linq;
using RuntimeProject = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

namespace SybeNix.WebMvcApplication.Code.AI.Actions
{
    /// <summary>
    /// Loads selected project state and applies allowlisted mutations.
    /// </summary>
    public sealed partial class AiProjectActionService
    {
        /// <summary>
        /// Throws a Validation error if the key is absent, its token is not a JSON string (numbers,
        /// booleans and null are all rejected), or the text is longer than maximumLength UTF-16
        /// chars. With a maximum of 3, "abcd" throws, while "abc" and "" are returned as they are.
        /// </summary>
        private static string ReadBoundedString(Newtonsoft.Json.Linq.JObject arguments, string name, int maximumLength)
        {
            var token = arguments[name];
            if (token is null || token.Type != Newtonsoft.Json.Linq.JTokenType.String)
                throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Validation);

            var value = token.Value<string>() ?? string.Empty;
            if (value.Length > maximumLength)
                throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Validation);

            return value;
        }

        /// <summary>
        /// Accepts three forms: an explicit JSON null, a token Json.NET already holds as a Date, or
        /// a string that parses as a date. A missing key is not treated as null. It reaches the
        /// final check with a null token and throws Validation, so callers must send the key even
        /// when they want no date.
        /// </summary>
        private static DateTime? ReadOptionalDate(Newtonsoft.Json.Linq.JObject arguments, string name)
        {
            var token = arguments[name];
            // Only an explicit null yields null. The absence of the key is handled below as an
            // error.
            if (token is not null && token.Type == Newtonsoft.Json.Linq.JTokenType.Null)
                return null;
            if (token is not null && token.Type == Newtonsoft.Json.Linq.JTokenType.Date)
                return token.Value<DateTime>();

            // The white-space flags let padded text such as "  2020-01-02  " parse. RoundtripKind
            // keeps the kind the text states: a trailing Z gives Utc, an explicit offset gives
            // Local, and no zone gives Unspecified.
            const DateTimeStyles parseStyles =
                DateTimeStyles.AllowLeadingWhite
                | DateTimeStyles.AllowTrailingWhite
                | DateTimeStyles.AllowInnerWhite
                | DateTimeStyles.RoundtripKind;
            // Parsing uses the invariant culture, so the server's culture does not change how day
            // and month are read. Numbers, booleans, arrays and text that will not parse all end
            // here with Validation.
            if (token is null || token.Type != Newtonsoft.Json.Linq.JTokenType.String
                || !DateTime.TryParse(
                    token.Value<string>(),
                    System.Globalization.CultureInfo.InvariantCulture,
                    parseStyles,
                    out var value))
                throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Validation);

            return value;
        }

        /// <summary>
        /// Planned-test services held once for the type and shared by all calls. None of them is
        /// given per-request state here.
        /// </summary>
        private static readonly PlannedTestCaseSynchronizationService PlannedSynchronizationService = new();
        private static readonly PlannedTestContentStructureService PlannedContentStructureService = new();
        private static readonly PlannedTestLibraryAddService PlannedLibraryAddService = new();
        private static readonly PlannedTestVariantContentService PlannedVariantContentService = new();

        /// <summary>
        /// Builds one fingerprint string from everything that belongs to a run. The object set is
        /// the run, its test plan, every planned test unit, every planned test case, each case's
        /// variants, and each variant's non-empty result item. Every item is fingerprinted
        /// structurally after sorting by TableName (ordinal) and then ID. Because of that sort, the
        /// order in which items were gathered cannot change the result. The plan's environments are
        /// hashed separately and so are two project settings. Any change to these objects, to runs
        /// in the plan's environments, or to either setting yields a different string.
        /// </summary>
        private static string TestRunFingerprint(TestRun run)
        {
            var objects = new List<SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase>
            {
                run,
                run.TestPlan
            };
            objects.AddRange(run.GetAllPlannedTestUnitsDeepFlat());
            var plannedCases = TestRunManager.GetAllPlannedTestCasesDeepFlat(run);
            objects.AddRange(plannedCases);
            objects.AddRange(plannedCases.SelectMany(item => item.Variants));
            // Variants without a result item are filtered out here. Such a variant still counts
            // itself but adds no result entry.
            objects.AddRange(plannedCases.SelectMany(item => item.Variants)
                .Select(item => item.ResultItem)
                .Where(item => !SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase.IsNullOrEmpty(item)));
            // Each environment, sorted by ID, is hashed together with the fingerprints of all its
            // test runs, also sorted by ID. As a result, edits to other runs that share an
            // environment with this plan also change this run's fingerprint.
            var environments = run.TestPlan.TestEnvironments.OrderBy(item => item.ID)
                .Select(item => HashFingerprint(
                    StructuralObjectFingerprint(item),
                    HashFingerprint(item.TestRuns.OrderBy(value => value.ID)
                        .Select(StructuralObjectFingerprint)
                        .ToArray())))
                .ToArray();
            // The two settings are added as their ToString text. Switching either flag changes the
            // fingerprint even when no stored object has changed.
            return HashFingerprint(HashFingerprint(
                    objects.OrderBy(item => item.TableName, StringComparer.Ordinal)
                        .ThenBy(item => item.ID)
                        .Select(StructuralObjectFingerprint)
                        .ToArray()),
                HashFingerprint(environments),
                run.Project.Settings.AllowOnlyOneActiveTestRunPerTestEnvironment.ToString(),
                run.Project.Settings.AllowReopenTestRun.ToString());
        }

        /// <summary>
        /// Always throws and never returns. A missing or denied target and a denied transition map
        /// to Forbidden. A disallowed reopen and a concurrency conflict map to Conflict. Every
        /// other code, including one this switch does not name, becomes Validation.
        /// </summary>
        private static void ThrowForTestRunCode(TestRunLifecycleCode code)
        {
            throw new AiActionException(code switch
            {
                TestRunLifecycleCode.TargetNotFoundOrDenied
                    or TestRunLifecycleCode.LifecycleTransitionDenied => RuntimeWebMain.AI.Actions.AiActionErrorCode.Forbidden,
                TestRunLifecycleCode.ReopeningNotAllowed
                    or TestRunLifecycleCode.ConcurrencyConflict => RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict,
                _ => RuntimeWebMain.AI.Actions.AiActionErrorCode.Validation
            });
        }

        /// <summary>
        /// Exact, case-sensitive match against twelve ids. An id that differs only in case or
        /// spacing is not treated as a test-run write.
        /// </summary>
        private static bool IsTestRunWrite(string id)
        {
            return id is "project.regression-suite.run-create" or "project.test-run.create"
                or "project.test-run.update" or "project.test-run.finish"
                or "project.test-run.reopen" or "project.test-run.delete"
                or "project.test-run.clone" or "project.test-result.update"
                or "project.quick-test-result.update"
                or "project.test-result.attachment.upload"
                or "project.test-result.attachment.update"
                or "project.test-result.attachment.delete";
        }

        /// <summary>
        /// Four ids have their own handlers. The attachment ids are checked next, through
        /// IsTestResultAttachmentWrite. Every other id falls through to the lifecycle handler,
        /// which therefore also receives update, finish, reopen, delete and clone. The attachment
        /// check must stay ahead of that fallback, or attachment ids would reach the lifecycle
        /// handler.
        /// </summary>
        private AiActionPreviewHandle PrepareTestRunAction(string id, RuntimeProject project,
            User user, AiActionActorBinding actor, string key,
            Newtonsoft.Json.Linq.JObject arguments)
        {
            return id switch
            {
                "project.test-run.create" => PrepareTestRunCreation(project, user, actor, key, arguments),
                "project.regression-suite.run-create" => PrepareRegressionSuiteRun(project, user, actor, key, arguments),
                "project.test-result.update" => PrepareTestResultUpdate(project, user, actor, key, arguments),
                "project.quick-test-result.update" => PrepareQuickTestResultUpdate(project, user, actor, key, arguments),
                _ when IsTestResultAttachmentWrite(id) => PrepareTestResultAttachment(
                    id, project, user, actor, key, arguments),
                _ => PrepareTestRunLifecycle(id, project, user, actor, key, arguments)
            };
        }

        /// <summary>
        /// Mirrors the routing in PrepareTestRunAction, so a draft is committed by the counterpart
        /// of the handler that prepared it. When an id is added, both switches must be changed
        /// together, or a draft would reach the wrong commit handler.
        /// </summary>
        private Newtonsoft.Json.Linq.JObject CommitTestRunAction(string id, RuntimeProject project,
            User user, AiActionPreviewDraft draft)
        {
            return id switch
            {
                "project.test-run.create" => CommitTestRunCreation(project, user, draft),
                "project.regression-suite.run-create" => CommitRegressionSuiteRun(project, user, draft),
                "project.test-result.update" => CommitTestResultUpdate(project, user, draft),
                "project.quick-test-result.update" => CommitQuickTestResultUpdate(project, user, draft),
                _ when IsTestResultAttachmentWrite(id) => CommitTestResultAttachment(id, project, user, draft),
                _ => CommitTestRunLifecycle(id, project, user, draft)
            };
        }

        /// <summary>
        /// A fixed five-minute span, held once for the type.
        /// </summary>
        private static readonly System.TimeSpan PreviewLifetime = System.TimeSpan.FromMinutes(5);
        /// <summary>
        /// Shared service instances, each built once when the type initialises. A few of them are
        /// constructed with a null argument.
        /// </summary>
        private static readonly ProjectChangeIntelligenceEditorService ChangeIntelligenceEditor = new(null);
        private static readonly DefectLinkService DefectLinkService = new();
        private static readonly DefectWorkflowService DefectWorkflowService = new();
        private static readonly ProjectObjectPermissionService ObjectPermissions = new();
        private static readonly TestLibraryAttachmentService AttachmentService = new();
        private static readonly TestLibraryAttributeService AttributeMutationService = new();
        private static readonly TestLibraryCreateService CreateService = new();
        private static readonly TestLibraryProjectImportService ProjectImportService = new();
        private static readonly TestLibraryRequirementLinkService RequirementLinkMutationService = new();
        private static readonly RequirementAttachmentService RequirementAttachmentService = new();
        private static readonly RequirementStructureService RequirementService = new();
        private static readonly RequirementWordImportService RequirementWordImportService = new();
        private static readonly TestLibraryStructureService StructureService = new();
        private static readonly TestLibraryBasicsService BasicsService = new();
        private static readonly TestLibraryVariantService VariantMutationService = new();
        private static readonly TestLibraryQuickRowsService QuickRowsMutationService = new();
        private static readonly TestEnvironmentPolicyService EnvironmentPolicyService = new();
        private static readonly TestPlanningStructureService TestPlanningStructureService = new();
        private static readonly TestCaseDependencyService TestCaseDependencyMutationService = new();
        private static readonly TestResultAttachmentService ResultAttachmentService = new();
        private static readonly TestResultItemService TestResultMutationService = new();
        private static readonly QuickTestResultService QuickResultMutationService = new();
        private static readonly TestRunCreationService TestRunCreationService = new();
        private static readonly TestRunLifecycleService TestRunLifecycleService = new();
        private static readonly ReviewWorkflowService ReviewWorkflowActionService = new(null);
        private static readonly ProjectUserAccountService ProjectUsers = new();
        private static readonly ProjectUserGroupService ProjectUserGroups = new();
        private static readonly ProjectReleaseContextEditorService ReleaseContextEditor = new(null);
        private static readonly PredefinedTestEnvironmentService PredefinedEnvironmentService = new();
        private static readonly TestEnvironmentService PlanEnvironmentService = new();
        private static readonly PlanningAttachmentService PlanningAttachmentActionService = new();
        private static readonly AllowedTestEnvironmentSettingsService AllowedEnvironmentService = new();
        /// <summary>
        /// Fixed list of 36 camelCase setting names. It covers feature toggles, tree root and node
        /// labels, editor options, and default dashboards for the project, test containers,
        /// environments, plans and runs.
        /// </summary>
        private static readonly string[] PresentationSettingProperties =
            ["exploratoryTestingEnabled", "referenceBaselinesEnabled", "reusableTestStepsEnabled", "libraryHealthEnabled",
                "commentsEnabled", "trashRetentionDays", "showWindowsWebLinks", "webClientExperienceProfile", "showNumbersInTree",
                "testPlanRootNodeName", "testUnitRootNodeName", "requirementRootNodeName",
                "workbookNodeName", "prefixCopyText", "showTestCaseIds", "testContainersEnabled",
                "requirementsEnabled", "requirementFoldersEnabled", "showAdditionalColumns", "enableTestCaseDependencies",
                "showChainedItems", "showDetailTabs", "showTestCaseAdvancedFields",
                "showTestCasePrerequisites", "showTestCaseSteps", "showTestCaseExpectedResults",
                "textEditorMode", "useSpellchecking", "isHtmlEditorToolbarVisible",
                "allowHtmlEditorToolbarFontChange", "showDashboard", "defaultDashboardForProject",
                "defaultDashboardForTestContainers", "defaultDashboardForTestEnvironments",
                "defaultDashboardForTestPlans", "defaultDashboardForTestRuns"];

        private sealed partial record ExploratoryAction;
    }
}
