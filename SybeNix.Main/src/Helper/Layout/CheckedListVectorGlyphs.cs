/*
 * Builds checkbox glyphs for a CheckedListBoxControl from one 20x20 SVG template, a white rounded
 * box with a grey border. The template is shared by the unchecked, checked and grayed states.
 * `svg` adds an optional mark inside the box and parses the result from a UTF-8 stream.
 */
using System.Text;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace SybeNix.Main.Helper.Layout;

/// <summary>
/// Provides one embedded vector model for CheckedListBoxControl's unchecked
/// and checked glyphs; the three states deliberately share the same geometry.
/// </summary>
internal static class CheckedListVectorGlyphs
{
    internal static void Apply(CheckedListBoxControl list)
    {
        // `UserDefined` makes the list draw the SVGs set on `ImageOptions` below.
        list.CheckStyle = CheckStyles.UserDefined;
        var imageOptions = list.ImageOptions;
        imageOptions.SvgImageUnchecked = svg(null);
        // Checked state: a blue check stroke drawn over the box.
        imageOptions.SvgImageChecked = svg("<path d='M5 10 L8.5 13.5 L15 6.5' fill='none' stroke='#0078D4' stroke-width='2.2' stroke-linecap='round' stroke-linejoin='round'/>");
        // Grayed state: a grey horizontal bar across the middle.
        imageOptions.SvgImageGrayed = svg("<path d='M5 10 H15' fill='none' stroke='#808080' stroke-width='2.2'/>");
    }
    internal static DevExpress.Utils.Svg.SvgImage svg(string? mark)
    {
        const string prefix = "<svg xmlns='http://www.w3.org/2000/svg' width='20' height='20' viewBox='0 0 20 20'><rect x='2' y='2' width='16' height='16' rx='2' fill='#FFFFFF' stroke='#808080' stroke-width='1.5'/>";
        // A null mark adds nothing, which gives the bare box used for the unchecked state.
        using var source = new MemoryStream(Encoding.UTF8.GetBytes(prefix + mark + "</svg>"));
        return DevExpress.Utils.Svg.SvgImage.FromStream(source);
    }
}
