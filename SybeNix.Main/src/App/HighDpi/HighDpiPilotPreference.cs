/*
 * Four high-DPI choices with explicit values 0 to 3; Off is the default zero.
 */
using DevExpress.Utils;
using DevExpress.Utils.Controls;

namespace SybeNix.Main.App.HighDpi
{
    internal enum HighDpiPilotPreference
    {
        Off = 0,
        Automatic = 1,
        SystemAware = 2,
        PerMonitorV2 = 3,
    }
}
