// Strongly typed access to the test run wizard's images (TestRunResources.resx); the image is a blank placeholder.
namespace SybeNix.Main.TestPlansAndRuns.TestRuns.Wizard
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    internal class TestRunResources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager =>
            resourceMan ??= new ResourceManager("SybeNix.Main.TestPlansAndRuns.TestRuns.Wizard.TestRunResources", typeof(TestRunResources).Assembly);

        internal static CultureInfo Culture { get; set; }
        internal static Bitmap Img_TestUnit => (Bitmap)ResourceManager.GetObject("Img_TestUnit", Culture);
    }
}
