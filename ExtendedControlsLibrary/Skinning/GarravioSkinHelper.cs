using System.Drawing;

namespace ExtendedControlsLibrary.Skinning;

/// <summary>
/// The skin of the desktop programs: light or dark theme, its dialog colours and the standard fonts.
/// </summary>
public static class GarravioSkinHelper
{
    public static event EventHandler ThemeChanged;

    public static bool IsDarkTheme { get; private set; }

    public static Color DialogBackgroundColor => IsDarkTheme ? Color.FromArgb(37, 37, 38) : Color.White;

    public static Color DialogTextColor => IsDarkTheme ? Color.FromArgb(241, 241, 241) : Color.FromArgb(32, 32, 32);

    public static Color ControlBorderColor => IsDarkTheme ? Color.FromArgb(85, 85, 85) : Color.FromArgb(204, 206, 219);

    public static Font StandardFont { get; } = new(SystemFonts.MessageBoxFont.FontFamily, 9f);

    public static Font StandardFontBold { get; } = new(StandardFont, FontStyle.Bold);

    public static Font LargeFontBold { get; } = new(StandardFont.FontFamily, 12f, FontStyle.Bold);

    /// <summary>
    /// The font of the arrow-tab captions on the left of the settings dialogs.
    /// </summary>
    public static Font ArrowImageListBoxFont { get; } = new(StandardFont.FontFamily, 10f);

    private static readonly GarravioSkin CurrentSkin = new();

    public static GarravioSkin GetCurrentSkin() => CurrentSkin;

    /// <summary>
    /// Sets the skin up once at program start; the theme change is announced to every open control.
    /// </summary>
    public static void InitializeAll(string skinName, bool darkTheme)
    {
        if (skinName != null) global::DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle(skinName);
        if (IsDarkTheme == darkTheme) return;
        IsDarkTheme = darkTheme;
        ThemeChanged?.Invoke(null, EventArgs.Empty);
    }
}

/// <summary>
/// The painting resources of the current skin.
/// </summary>
public sealed class GarravioSkin
{
    private readonly Dictionary<Color, Brush> _brushes = new();

    /// <summary>
    /// A brush of exactly the given colour, not adapted to the skin's palette; kept for the program's lifetime.
    /// </summary>
    public Brush GetUntranslatedBrush(Color color)
    {
        lock (_brushes)
        {
            return _brushes.TryGetValue(color, out var brush) ? brush : _brushes[color] = new SolidBrush(color);
        }
    }
}
