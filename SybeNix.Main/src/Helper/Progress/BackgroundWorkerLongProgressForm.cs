using SybeNix.AppVersion;

namespace SybeNix.Main.Helper.Progress;

/// <summary>
///     Progress form for a long-running background worker.
///     It contains code to show a rotating "busy-indicator"
/// </summary>
public partial class BackgroundWorkerLongProgressForm
{
}
