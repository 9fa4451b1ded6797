/*
 * Holds one dashboard chart legend entry: a result name, its count and percent as strings, and a
 * color.
 */
using System.Drawing;

namespace SybeNix.WebMain.UI.MainWindow.Packages
{
    internal sealed class DashboardChartLegendItem
    {
        public string TestResultName { get; set; }

        public string Count { get; set; }

        public string Percent { get; set; }

        public Color Color { get; set; }
    }
}
