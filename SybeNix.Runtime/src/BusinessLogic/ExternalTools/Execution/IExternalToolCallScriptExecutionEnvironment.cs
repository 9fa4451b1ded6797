/*
 * Supplies the cancellation handle and kill-on-cancel flag used for processes that scripts start.
 */
using Ralvenor.VoyagerLibrary.Core.Common.IO;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;

public interface IExternalToolCallScriptExecutionEnvironment
{
    bool KillExternalProgramOnCancel { get; }

    Cancelable Cancelable { get; }
}
