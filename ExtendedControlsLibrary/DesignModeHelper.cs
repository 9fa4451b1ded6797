using System.ComponentModel;
using System.Diagnostics;

namespace ExtendedControlsLibrary;

/// <summary>
/// Tells whether the controls run inside a forms designer; a program turns the check off at its start.
/// </summary>
public static class DesignModeHelper
{
    private static bool? _isDesignMode;

    public static bool IsDesignMode =>
        _isDesignMode ??= LicenseManager.UsageMode == LicenseUsageMode.Designtime ||
                          Process.GetCurrentProcess().ProcessName.Equals("devenv", StringComparison.OrdinalIgnoreCase);

    public static void TurnOffDesignMode()
    {
        _isDesignMode = false;
    }
}
