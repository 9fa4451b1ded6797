namespace ExtendedControlsLibrary.General.HighDpiHelper;

/// <summary>
/// Whether the program made itself DPI-aware at its start, so that dialogs scale their logical sizes
/// by the device DPI.
/// </summary>
public static class GarravioHighDpiBootstrap
{
    public static bool IsEnabled { get; set; }
}
