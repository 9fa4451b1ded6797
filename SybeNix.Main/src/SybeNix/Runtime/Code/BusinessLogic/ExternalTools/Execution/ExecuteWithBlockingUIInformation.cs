using Ralvenor.VoyagerLibrary.Core.Common.IO;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;

/// <summary>
/// Execution information.
/// </summary>
public sealed class ExecuteWithBlockingUIInformation
{
    /// <summary>
    /// Gets or sets WaitMessage
    /// </summary>
    public string WaitMessage { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether cancelable
    /// </summary>
    public bool Cancelable { get; set; }

    /// <summary>
    /// Gets or sets Action
    /// </summary>
    public Action<Cancelable> Action { get; set; }
}
