/*
 * Adds two cancel-related members to the execution environment: a flag for killing the external
 * program on cancel, and a Cancelable.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using Ralvenor.VoyagerLibrary.Core.Common.IO;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution
{
    public partial interface IExternalToolCallScriptExecutionEnvironment
    {
        bool KillExternalProgramOnCancel { get; }

        Cancelable Cancelable { get; }
    }
}
