using DevExpress.Utils.Svg;

namespace SybeNix.Main.Main;

/// <summary>
/// The name under which the main window's files (and the helpers beside them) call the action artwork: the
/// same icons as <see cref="SybeNix.Main.ModernActionIcons"/>.
/// </summary>
internal static class ModernActionIcons
{
    public static SvgImage Vector(string name, bool ribbonInset = false) => SybeNix.Main.ModernActionIcons.Vector(name, ribbonInset);

    public static Image Small(string name) => SybeNix.Main.ModernActionIcons.Small(name);

    public static Image Large(string name) => SybeNix.Main.ModernActionIcons.Large(name);
}
