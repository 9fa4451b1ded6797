using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;

/// <summary>
/// API.
/// </summary>
public sealed class ExecutionApiPlannedTestCaseScriptObject : ScriptObjectBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ExecutionApiPlannedTestCaseScriptObject"/> class.
    /// CTOR.
    /// </summary>
    /// <param name="information">Caller information.</param>
    public ExecutionApiPlannedTestCaseScriptObject(
        InternalExternalToolCallScriptExecutorContext information)
        : base(information)
    {
    }

    /// <summary>
    /// Gets TestCase.
    /// </summary>
    public ExecutionApiTestCaseScriptObject testCase =>
        new ExecutionApiTestCaseScriptObject(this.Information);
}
