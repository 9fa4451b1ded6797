/*
 * Two plain holders for script runs. The first carries the host, project, user, test run, planned
 * test case, variant and result item a script acts on. The second pairs that information with the
 * execution environment and is the single context each script object receives, so all objects of
 * one run share it.
 */
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;

public sealed class ExternalToolCallScriptExecutorInformation
{
    public RuntimeAppBaseHost CurrentHost { get; set; }

    public Project CurrentProject { get; set; }

    public User CurrentUser { get; set; }

    public TestRun CurrentTestRun { get; set; }

    public PlannedTestCase CurrentPlannedTestCase { get; set; }

    public PlannedTestCaseVariant CurrentPlannedTestCaseVariant { get; set; }

    public PlannedTestCaseResultItem CurrentPlannedTestCaseResultItem { get; set; }
}

public sealed class InternalExternalToolCallScriptExecutorContext
{
    public IExternalToolCallScriptExecutionEnvironment Environment { get; set; }

    public ExternalToolCallScriptExecutorInformation Information { get; set; }
}
