/*
 * Sealed script object whose only code passes the executor context to ScriptObjectBase, which
 * keeps it and the current project.
 */
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi
{
    //! \remark PSEUDO CLASS, see app_global.lua
    public sealed class ExecutionApiTestRunScriptObject : ScriptObjectBase
    {
        public ExecutionApiTestRunScriptObject(InternalExternalToolCallScriptExecutorContext information) : base(
            information)
        {
        }
    }
}
