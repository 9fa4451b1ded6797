/*
 * Runs a Lua script with script objects bound as globals, all sharing one context that pairs the
 * caller's information with this executor's environment, and returns the script's first return
 * value as text. A fresh Lua state is built and disposed for every call, so no globals survive
 * between scripts.
 */
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;
using NLua;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;

public sealed class ExternalToolCallScriptExecutor(IExternalToolCallScriptExecutionEnvironment environment)
{
    private IExternalToolCallScriptExecutionEnvironment executionEnvironment = environment;

    public string RunScript(string script, ExternalToolCallScriptExecutorInformation context)
    {
        // A null or empty script is returned as it is, without creating a Lua state.
        if (string.IsNullOrEmpty(script))
            return script;

        var innerContext = new InternalExternalToolCallScriptExecutorContext()
        {
            Information = context,
            Environment = executionEnvironment
        };

        using var lua = new Lua(true)
        {
            ["system"] = new ExecutionApiSystemScriptObject(innerContext),
            ["project"] = new ExecutionApiProjectScriptObject(innerContext),
            ["user"] = new ExecutionApiUserScriptObject(innerContext),
            ["testRun"] = new ExecutionApiTestRunScriptObject(innerContext),
            ["plannedTestCase"] = new ExecutionApiPlannedTestCaseScriptObject(innerContext),
            ["plannedTestCaseVariant"] = new ExecutionApiPlannedTestCaseVariantScriptObject(innerContext),
            ["resultItem"] = new ExecutionApiPlannedTestCaseResultItemScriptObject(innerContext)
        };

        try
        {
            var returnValues = lua.DoString(script, "chunk");
            // Only the first return value counts, turned into text with ToString; a script that
            // returns nothing yields null.
            return returnValues?.FirstOrDefault()?.ToString();
        }
        catch (Exception e)
        {
            // Rethrows with the same message and the original as inner exception, with the script
            // text added under the "Script" key of Data.
            throw new Exception(e.Message, e) { Data = { ["Script"] = script } };
        }
    }
}
