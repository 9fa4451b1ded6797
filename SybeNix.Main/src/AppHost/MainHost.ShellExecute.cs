using System.Diagnostics;
using ExtendedControlsLibrary.General.Base;

namespace SybeNix.Main.AppHost;

public sealed partial class MainHost : IGuiEnvironment
{
    /// <summary>Starts a program with its arguments; the started process, or null.</summary>
    public Process ShellExecute(ShellExecuteInformation information) => information.Execute();
}
