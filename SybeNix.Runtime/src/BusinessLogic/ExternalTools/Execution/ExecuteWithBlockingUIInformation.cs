/*
 * Bundles a wait message, a cancelable flag and an action that is handed a Cancelable.
 */
using Ralvenor.VoyagerLibrary.Core.Common.IO;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;

public sealed class ExecuteWithBlockingUIInformation
{
    public string WaitMessage { get; set; }

    public bool Cancelable { get; set; }

    public Action<Cancelable> Action { get; set; }
}
