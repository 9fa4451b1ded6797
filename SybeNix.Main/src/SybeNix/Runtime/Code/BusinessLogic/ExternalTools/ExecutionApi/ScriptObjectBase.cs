/*
 * Keeps the executor context shared by the script objects and exposes the current project, read
 * from the context's nested information on each access, to subclasses.
 */
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi
{
    public abstract class ScriptObjectBase
    {
        protected ScriptObjectBase(InternalExternalToolCallScriptExecutorContext information)
        {
            Information = information;
        }

        protected InternalExternalToolCallScriptExecutorContext Information
        {
            get;
        }

        protected Project Project => Information.Information.CurrentProject;
    }
}
