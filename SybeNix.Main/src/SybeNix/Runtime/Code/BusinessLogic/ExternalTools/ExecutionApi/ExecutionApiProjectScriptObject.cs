using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;

/// <summary>
/// API.
/// </summary>
public sealed class ExecutionApiProjectScriptObject : ScriptObjectBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ExecutionApiProjectScriptObject"/> class.
    /// CTOR.
    /// </summary>
    /// <param name="information">Caller information.</param>
    public ExecutionApiProjectScriptObject(
        InternalExternalToolCallScriptExecutorContext information)
        : base(information)
    {
    }
}
