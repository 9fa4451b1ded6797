using System.Drawing;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    public static class ColorExtensions
    {
        /// <summary>
        ///     gleich wie Equals, aber ohne den Alpha Kanal
        /// </summary>
        public static bool EqualsIgnoringAlpha(this Color color, Color other)
        {
            return color.R == other.R && color.G == other.G && color.B == other.B;
        }
    }
}
