using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;

/// <summary>
/// API.
/// </summary>
public sealed class ExecutionApiPlannedTestCaseVariantScriptObject : ScriptObjectBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ExecutionApiPlannedTestCaseVariantScriptObject"/> class.
    /// CTOR.
    /// </summary>
    /// <param name="information">Caller information.</param>
    public ExecutionApiPlannedTestCaseVariantScriptObject(
        InternalExternalToolCallScriptExecutorContext information)
        : base(information)
    {
    }

    /// <summary>
    /// Gets TestCaseVariant.
    /// </summary>
    public ExecutionApiTestCaseVariantScriptObject testCaseVariant =>
        new ExecutionApiTestCaseVariantScriptObject(this.Information);
}
