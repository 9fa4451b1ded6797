/*
 * Tells whether two colors have equal red, green and blue channels, ignoring alpha.
 */
using System.Drawing;

namespace SybeNix.Runtime.Code.BusinessLogic.Project
{
    public static class ColorExtensions
    {
        public static bool EqualsIgnoringAlpha(this Color color, Color other)
        {
            return color.R == other.R && color.G == other.G && color.B == other.B;
        }
    }
}
