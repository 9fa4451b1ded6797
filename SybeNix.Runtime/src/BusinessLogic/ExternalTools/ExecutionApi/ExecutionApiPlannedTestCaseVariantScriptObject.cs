/*
 * Gives scripts a testCaseVariant property; each read builds a new variant script object on the
 * same shared context.
 */
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;

public sealed class ExecutionApiPlannedTestCaseVariantScriptObject(InternalExternalToolCallScriptExecutorContext information) : ScriptObjectBase(information)
{
    public ExecutionApiTestCaseVariantScriptObject testCaseVariant => new(Information);
}
