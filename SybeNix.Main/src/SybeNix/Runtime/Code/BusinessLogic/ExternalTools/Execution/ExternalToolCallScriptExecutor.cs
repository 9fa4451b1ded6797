using NLua;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;

/// <summary>
/// Script executor.
/// </summary>
public sealed class ExternalToolCallScriptExecutor
{
    private readonly IExternalToolCallScriptExecutionEnvironment adr;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExternalToolCallScriptExecutor"/> class.
    /// CTOR
    /// </summary>
    /// <param name="environment">
    /// The environment for script execution.
    /// See <see cref="IExternalToolCallScriptExecutionEnvironment"/>.
    /// </param>
    public ExternalToolCallScriptExecutor(IExternalToolCallScriptExecutionEnvironment environment)
    {
        this.adr = environment;
    }

    /// <summary>
    /// Runs script.
    /// </summary>
    /// <param name="script">script code..</param>
    /// <param name="context">Self-containing information structure. All needed is in there.</param>
    public string RunScript(string script, ExternalToolCallScriptExecutorInformation context)
    {
        // A null or empty script is returned as-is, and no Lua state is created.
        if (string.IsNullOrEmpty(script))
        {
            return script;
        }

        InternalExternalToolCallScriptExecutorContext intenContext = new InternalExternalToolCallScriptExecutorContext
        {
            Information = context,
            Environment = this.adr,
        };

        using NLua.Lua lua = new Lua(true);
        // These global names are what scripts call, so renaming one breaks existing scripts. All
        // objects share one context.
        lua["system"] = new ExecutionApiSystemScriptObject(intenContext);
        lua["project"] = new ExecutionApiProjectScriptObject(intenContext);
        lua["user"] = new ExecutionApiUserScriptObject(intenContext);
        lua["testRun"] = new ExecutionApiTestRunScriptObject(intenContext);
        lua["plannedTestCase"] = new ExecutionApiPlannedTestCaseScriptObject(intenContext);
        lua["plannedTestCaseVariant"] = new ExecutionApiPlannedTestCaseVariantScriptObject(intenContext);
        lua["resultItem"] = new ExecutionApiPlannedTestCaseResultItemScriptObject(intenContext);

        try
        {
            // Returns the script's first return value as text, or null if it returns nothing.
            // "chunk" names the script in Lua error messages.
            return lua.DoString(script, "chunk")?.FirstOrDefault()?.ToString();
        }
        catch (Exception ex)
        {
            // Keeps the message and inner exception and adds the script text under Data["Script"].
            throw new Exception(ex.Message, ex)
            {
                Data = { ["Script"] = script }
            };
        }
    }
}
