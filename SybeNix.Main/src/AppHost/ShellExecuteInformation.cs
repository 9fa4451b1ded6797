using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Main;

/// <summary>
/// A program or document to open with the program the system gives it, with its command-line
/// arguments (e.g. the report designer, or a report menu's execute definition).
/// </summary>
public sealed class ShellExecuteInformation
{
    public string FileName { get; set; }

    public string Arguments { get; set; }

    /// <summary>
    /// Starts it; the started process, or null when there is no file name or the system started none.
    /// </summary>
    public Process Execute()
    {
        if (string.IsNullOrEmpty(FileName)) return null;
        LogCentral.Current.Info($"Shell-executing '{FileName}' with arguments '{Arguments}'.");
        return Process.Start(new ProcessStartInfo(FileName, Arguments ?? string.Empty) { UseShellExecute = true });
    }
}
