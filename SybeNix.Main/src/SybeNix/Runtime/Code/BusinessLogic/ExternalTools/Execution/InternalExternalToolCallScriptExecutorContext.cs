namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;

/// <summary>
/// Built once per RunScript call and shared by every script object of that call.
/// </summary>
public sealed class InternalExternalToolCallScriptExecutorContext
{
    /// <summary>
    /// Gets or sets Environment
    /// </summary>
    public IExternalToolCallScriptExecutionEnvironment Environment { get; set; }

    /// <summary>
    /// Gets or sets Information
    /// </summary>
    public ExternalToolCallScriptExecutorInformation Information { get; set; }
}
