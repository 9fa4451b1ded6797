using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;

/// <summary>
/// Script executor information.
/// </summary>
public sealed class ExternalToolCallScriptExecutorInformation
{
    /// <summary>
    /// Gets or sets CurrentHost
    /// </summary>
    public RuntimeAppBaseHost CurrentHost { get; set; }

    /// <summary>
    /// Gets or sets CurrentProject
    /// </summary>
    public Project CurrentProject { get; set; }

    /// <summary>
    /// Gets or sets CurrentUser
    /// </summary>
    public User CurrentUser { get; set; }

    /// <summary>
    /// Gets or sets TestRun
    /// </summary>
    public TestRun CurrentTestRun { get; set; }

    /// <summary>
    /// Gets or sets current TestCase
    /// </summary>
    public PlannedTestCase CurrentPlannedTestCase { get; set; }

    /// <summary>
    /// Gets or sets current TestCaseVariant
    /// </summary>
    public PlannedTestCaseVariant CurrentPlannedTestCaseVariant { get; set; }

    /// <summary>
    /// Gets or sets current PlannedTestCaseResultItem
    /// </summary>
    public PlannedTestCaseResultItem CurrentPlannedTestCaseResultItem { get; set; }
}
