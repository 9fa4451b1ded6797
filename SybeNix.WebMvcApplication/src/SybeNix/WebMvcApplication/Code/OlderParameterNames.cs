// Members by the names that callers give their arguments, each handing on to the member that does the same (like
// SybeNix.Runtime's OlderMemberNames.cs). In the global namespace, so every caller finds them.
using Microsoft.AspNetCore.Mvc.Rendering;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using RuntimeWebMain.AI.TestCaseReview;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Code.AI.Access;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

internal static class McpApiKeyRecordMapperKinds
{
    extension(McpApiKeyRecordMapper)
    {
        /// <summary>
        /// A key of the given kind: a global admin key also holds the administrative write capabilities; a key that
        /// attaches to the global context by itself may reach projects from there (its project access).
        /// </summary>
        public static McpApiKeyRecord CreateRecord(string? label, DateTime? expiresAtUtc, out string secret,
            bool isGlobalAdminKey, IEnumerable<string>? allowedWriteCapabilities, bool isGlobalContextAutoAttachEnabled) =>
            McpApiKeyRecordMapper.CreateRecord(label, expiresAtUtc, out secret, isGlobalContextAutoAttachEnabled,
                allowedWriteCapabilities, isGlobalAdminKey);
    }
}

internal static class RunOperationSelectionFocus
{
    extension(RunOperationSelection)
    {
        /// <summary>
        /// The runs an automation may write to, for a select that takes the focus: the newest run is chosen already.
        /// </summary>
        internal static IReadOnlyList<SelectListItem> Options(Project project, User user, bool focusedSelect)
        {
            IReadOnlyList<SelectListItem> options = RunOperationSelection.Options(project, user, automation: true);
            if (focusedSelect && options.Count > 0)
                options[0].Selected = true;
            return options;
        }
    }
}

internal static class TestRunCreationServiceRunData
{
    extension(TestRunCreationService service)
    {
        /// <summary>With runData the run is started at once, so its data can be entered right away.</summary>
        public TestRunCreationResult Execute(Project project, User user, TestRunCreationPreparation preparation,
            Action<TestRun>? afterFirstStore, bool runData) =>
            service.Execute(project, user, preparation, afterFirstStore, startImmediately: runData);
    }
}

internal static class TestLibraryCreateServiceKinds
{
    extension(TestLibraryCreateService service)
    {
        /// <summary>A regression test case is a quick test case: its rows are run again and again.</summary>
        public bool CanCreateTestCase(Project project, User user, TestUnit parentUnit, bool regression) =>
            service.CanCreateTestCase(project, user, parentUnit, isQuick: regression);

        public TestLibraryCreateResult<TestCase> CreateTestCase(Project project, User user, TestUnit parentUnit, string title, bool regression) =>
            service.CreateTestCase(project, user, parentUnit, title, isQuick: regression);
    }
}

internal static class ChainingManagerRollbackItems
{
    extension(ChainingManager manager)
    {
        /// <summary>
        /// The chained items of the table; rollback items (chained items that stand in no tree, so have no path) count too
        /// when asked for. A first call gives each item once; a call within a walk over chained items keeps an item once
        /// per chain it shares.
        /// </summary>
        public IChainElement[] GetChainedItems(string[] chainUniqueIDs, string ofTableName, bool includeRollbackItems, bool isFirstCall) =>
            manager.GetChainedItems(chainUniqueIDs, ofTableName, distinct: isFirstCall, onlyWithPath: !includeRollbackItems);
    }
}

internal static class AiAccessEvaluatorContinuation
{
    extension(AiAccessEvaluator evaluator)
    {
        /// <summary>
        /// Continuing an execution that exists already is left to a user made inactive since; anything new needs an
        /// active user.
        /// </summary>
        public Task<AiAccessDecision> EvaluateAsync(Project project, User user, AiAccessAction action, bool continuationExists,
            CancellationToken cancellationToken) =>
            evaluator.EvaluateAsync(project, user, action, requireActiveUser: !continuationExists, cancellationToken);
    }
}

internal static class TestCaseReviewRequestFactoryNames
{
    extension(TestCaseReviewRequestFactory factory)
    {
        /// <summary>The request for one reviewed object; its reference correlates the execution with the object.</summary>
        public AiExecutionRequestModel Create(TestCaseReviewInput input, string objectReference, string idempotencyKey) =>
            factory.Create(input, idempotencyKey, correlationId: objectReference);
    }
}

internal static class AiConfigurationHealthServiceConnections
{
    extension(SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationHealthService service)
    {
        /// <summary>
        /// The configuration's health for no project; with a connection, only the profiles bound to it and the
        /// scenarios, issues and repairs of those profiles.
        /// </summary>
        public async Task<SybeNix.WebMvcApplication.Code.AI.Administration.AiConfigurationHealthReport> InspectAsync(
            string? onlyConnectionId, CancellationToken cancellationToken)
        {
            var report = await service.InspectAsync(projectReference: null!, cancellationToken);
            if (onlyConnectionId is null)
                return report;
            var profiles = report.Profiles.Where(profile => profile.ConnectionId == onlyConnectionId).ToArray();
            bool Served(string? profileId) => profiles.Any(profile => profile.ProfileId == profileId);
            return report with
            {
                Profiles = profiles,
                Scenarios = report.Scenarios.Where(scenario => Served(scenario.ProfileId)).ToArray(),
                Issues = report.Issues.Where(issue => Served(issue.ProfileId)).ToArray(),
                Repairs = report.Repairs.Where(repair => Served(repair.TargetProfileId)).ToArray()
            };
        }
    }
}

internal static class TestRunCreationServiceAssistance
{
    extension(TestRunCreationService service)
    {
        /// <summary>
        /// A run that an AI assistant helps to make is made as any other (the action's preview and commit record the
        /// assistant); assertPrepared checks the preparation taken again under the plan's lock before anything is written.
        /// </summary>
        public TestRunCreationResult Execute(Project project, User user, TestRunCreationPreparation preparation, bool isAiAssisted,
            Action<TestRunCreationPreparation>? assertPrepared) =>
            service.Execute(project, user, preparation, validateLockedPreparation: assertPrepared);
    }
}

internal static class ChainingManagerDirections
{
    extension(ChainingManager)
    {
        /// <summary>The items joined to the element's chains after it (forward) and before it (backward), once each.</summary>
        public static IChainElement[] GetChainedItems(IChainElement chainElement, bool forward, bool backward) =>
            (forward ? ChainingManager.GetChainedItems(chainElement, forward: true, includeSourceElementItself: false) : [])
                .Concat(backward ? ChainingManager.GetChainedItems(chainElement, forward: false, includeSourceElementItself: false) : [])
                .DistinctBy(item => (item.ChainItemID, item.ChainItemTableName.ToLowerInvariant())).ToArray();
    }
}

internal static class TestLibraryTreeViewModelHelperKinds
{
    extension(SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary.TestLibraryTreeViewModelHelper helper)
    {
        /// <summary>
        /// The library tree; without showTestCases its units alone. The library holds no templates (a plan's template lies
        /// among the performed tests), so there are none to show.
        /// </summary>
        public List<SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary.TestLibraryTreeItemViewModel> CreateTreeItems(bool showTestCases, bool showTemplates) =>
            helper.CreateTreeItems().Where(item => showTestCases || item.ItemKind == "unit").ToList();
    }
}

internal static class TestRunAttachmentExportHelperResults
{
    extension(TestRunAttachmentExportHelper)
    {
        /// <summary>
        /// The attachments of the run's results; without includeEmptyResults only those of results given. They lie in the
        /// folder of the named result configuration, or with none in their test units' folders.
        /// </summary>
        public static IReadOnlyList<TestRunAttachmentExportItem> CollectResultAttachments(TestRun testRun, bool includeEmptyResults, string? resultConfigurationFolderName)
        {
            IEnumerable<TestRunAttachmentExportItem> items = TestRunAttachmentExportHelper.CollectResultAttachments(testRun, createChildFoldersForTestUnits: resultConfigurationFolderName is null);
            if (!includeEmptyResults)
            {
                var given = testRun.GetAllPlannedTestCaseResultItemsDeepFlat(new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common.ItemGetInformation { AdHocCache = new(), IgnoreTestRunCumulationSettings = true },
                        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.AddNotTestedOnesToo.No)
                    .SelectMany(result => result.Attachments).Select(attachment => attachment.ID).ToHashSet();
                items = items.Where(item => given.Contains(item.Attachment.ID));
            }
            return resultConfigurationFolderName is null ? items.ToList()
                : items.Select(item => new TestRunAttachmentExportItem { Attachment = item.Attachment, RelativeFolderName = resultConfigurationFolderName, FileName = item.FileName }).ToList();
        }
    }
}

internal static class ProjectObjectPermissionServiceNames
{
    extension(SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions.ProjectObjectPermissionService service)
    {
        public SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions.ProjectObjectPermissionMutationResult Save(Project project, User user,
            string itemKind, int itemId, int permissionId, int userGroupId, int allowedPermissions, bool entail) =>
            service.Save(project, user, itemKind, itemId, permissionId, userGroupId, allowedPermissions, entail);

        public SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions.ProjectObjectPermissionMutationResult Delete(Project project, User user,
            string itemKind, int itemId, int permissionId) =>
            service.Delete(project, user, itemKind, itemId, permissionId);
    }
}

internal static class UrlHelperActionNames
{
    extension(Microsoft.AspNetCore.Mvc.IUrlHelper url)
    {
        /// <summary>The URL of a controller's action, by the parameter names of the MVC5 helper.</summary>
        public string? Action(string? actionName, string? controllerName, object? routeValues) =>
            Microsoft.AspNetCore.Mvc.UrlHelperExtensions.Action(url, actionName, controllerName, routeValues);
    }
}

internal static class GarravioRequirementTestGenerationInputResolverNames
{
    extension(SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.GarravioRequirementTestGenerationInputResolver resolver)
    {
        /// <summary>The input without a focus: the candidates cover the whole requirement.</summary>
        public RuntimeWebMain.AI.TestCaseGeneration.RequirementTestGenerationInput? Resolve(int requirementId, int requestedCandidateCount,
            string outputLanguage, CancellationToken cancellationToken) =>
            resolver.Resolve(requirementId, requestedCandidateCount, outputLanguage, focus: null, cancellationToken);
    }
}

internal static class SimilarTestCaseRankNames
{
    extension((int CaseId, double Score) candidate)
    {
        /// <summary>The ranked test case's id, by its callers' name.</summary>
        public int Case => candidate.CaseId;
    }
}
