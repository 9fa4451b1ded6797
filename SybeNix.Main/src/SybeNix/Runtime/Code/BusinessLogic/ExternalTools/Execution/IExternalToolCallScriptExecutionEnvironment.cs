namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;

/// <summary>
/// Script execution environment.
/// </summary>
public partial interface IExternalToolCallScriptExecutionEnvironment
{
    /// <summary>
    /// Executes the specified information ...
    /// </summary>
    /// <param name="information">information.</param>
    public void Execute(ExecuteWithBlockingUIInformation information);
}
