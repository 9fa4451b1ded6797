// Members by the names that first-commit callers give their arguments, each handing on to the member that does the
// same (like 005's OlderMemberNames.cs). In the global namespace, so every caller finds them.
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
        /// The chained items of the table, once each; rollback items (chained items that stand in no tree, so have no
        /// path) count too when asked for. A first call is one not made from within a walk over chained items, which
        /// this reading never is.
        /// </summary>
        public IChainElement[] GetChainedItems(string[] chainUniqueIDs, string ofTableName, bool includeRollbackItems, bool isFirstCall) =>
            manager.GetChainedItems(chainUniqueIDs, ofTableName, distinct: true, onlyWithPath: !includeRollbackItems);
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
