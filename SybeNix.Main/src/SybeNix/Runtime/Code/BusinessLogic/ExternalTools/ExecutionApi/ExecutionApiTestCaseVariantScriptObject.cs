/*
 * Script object with no members of its own; its constructor just stores the given executor context
 * through ScriptObjectBase.
 */
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi
{
    //! \remark PSEUDO CLASS, see app_global.lua
    public sealed class ExecutionApiTestCaseVariantScriptObject : ScriptObjectBase
    {
        public ExecutionApiTestCaseVariantScriptObject(InternalExternalToolCallScriptExecutorContext information) :
            base(information)
        {
        }
    }
}
