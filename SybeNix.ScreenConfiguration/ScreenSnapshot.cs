namespace SybeNix.ScreenConfiguration;

/// <summary>
/// One connected screen as the screen configuration reader saw it: its place and size in virtual
/// screen pixels, colour depth, and the DPI values the system reports for it.
/// </summary>
public sealed class ScreenSnapshot
{
    /// <summary>
    /// One-based, in the order the system lists the screens.
    /// </summary>
    public int Index { get; set; }

    public string DeviceName { get; set; } = string.Empty;

    public int BoundsX { get; set; }

    public int BoundsY { get; set; }

    public int BoundsWidth { get; set; }

    public int BoundsHeight { get; set; }

    public int WorkingAreaX { get; set; }

    public int WorkingAreaY { get; set; }

    public int WorkingAreaWidth { get; set; }

    public int WorkingAreaHeight { get; set; }

    public int BitsPerPixel { get; set; }

    public bool Primary { get; set; }

    public uint EffectiveDpiX { get; set; }

    public uint EffectiveDpiY { get; set; }

    public uint RawDpiX { get; set; }

    public uint RawDpiY { get; set; }

    public uint AngularDpiX { get; set; }

    public uint AngularDpiY { get; set; }

    /// <summary>
    /// The effective DPI against 96, in percent (120 DPI is 125).
    /// </summary>
    public int ScaleFactorPercentageX { get; set; }

    public int ScaleFactorPercentageY { get; set; }
}
