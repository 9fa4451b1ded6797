/*
 * Stores a color as its raw HTML text and parses it through ColorTranslator whenever it is read.
 * White, transparent and empty all count as "no color": NormalizedColor maps them to a light gray
 * and darkens colors that are very bright. Clone copies only the raw code and returns null for a
 * null source.
 */
using System.Drawing;
using SybeNix.Runtime.Code.Helper.Colors;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

public sealed class TestResultColorInfo
{
    public TestResultColorInfo(string rawColorCode) => RawColorCode = rawColorCode;

    internal string RawColorCode { get; private set; }

    public Color Color
    {
        get =>
            !string.IsNullOrEmpty(RawColorCode) ? ColorTranslator.FromHtml(RawColorCode) : Color.Empty;
        set => RawColorCode = ColorTranslator.ToHtml(value);
    }

    private TestResultColorInfo Clone() => new(RawColorCode);

    public static TestResultColorInfo Clone(TestResultColorInfo source) => source?.Clone();

    public Color NormalizedColor
    {
        get
        {
            var clr = Color;
            // White is compared by ARGB value, so a parsed "#FFFFFF" also matches. As an example,
            // (250, 250, 240) has a brightness of (250 + 240) / 2 / 255, about 0.96, so it is
            // above 0.9 and gets darkened.
            if (clr.ToArgb() == Color.White.ToArgb() || clr == Color.Transparent || clr == Color.Empty)
                return DefaultEmptyColor;
            if (clr.GetBrightness() > .9d)
            {
                var hsbColor = HsbColor.FromColor(clr);
                hsbColor.Brightness = 85;
                return hsbColor.ToColor();
            }

            return clr;
        }
    }

    public string ColorHtml
    {
        get
        {
            var color = Color;
            // Alpha is dropped. An undefined color gives #000000.
            return $"#{color.R:X2}{color.G:X2}{color.B:X2}";
        }
    }

    public bool IsColorDefined
    {
        get
        {
            var color = Color;
            return color.ToArgb() != Color.White.ToArgb() && color != Color.Transparent && color != Color.Empty;
        }
    }

    public static readonly Color PartialColor = Color.FromArgb(196, 196, 196);
    private static readonly Color DefaultEmptyColor = Color.FromArgb(229, 229, 229);
}
