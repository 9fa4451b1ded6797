namespace SybeNix.Main.TestUnitsAndCases.TestVariantPresets;

// The panels scale by their own DPI; Mono's WinForms Panel lacks LogicalToDeviceUnits, which the compat file adds as an
// extension member, and an extension member is found only through "this.": these forward to it.
internal static partial class PresetLayout
{
    internal sealed partial class SideActionsPanel
    {
        private int LogicalToDeviceUnits(int value) => MainNet48Compat.LogicalToDeviceUnits(this, value);
    }

    internal sealed partial class VariantActionsPanel
    {
        private int LogicalToDeviceUnits(int value) => MainNet48Compat.LogicalToDeviceUnits(this, value);
    }
}
