/*
 * Base of every script object. It keeps the shared context and gives quick access to its current
 * project, so all objects of one run see the same state.
 */
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;

public abstract class ScriptObjectBase(InternalExternalToolCallScriptExecutorContext information)
{
    protected InternalExternalToolCallScriptExecutorContext Information { get; } = information;

    protected Project Project => Information.Information.CurrentProject;
}
