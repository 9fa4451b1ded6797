using DevExpress.Utils;
using SybeNix.Main.Main.LeftTree.TreeImages;

namespace SybeNix.Main.Project.TestResults;

/// <summary>The predefined images a test result can take: the tree's state icons, the "none" variants as a second group.</summary>
public static class TestResultImageHelper
{
    /// <summary>The images by key, in menu order; the key "-" (a blank image) starts a new group.</summary>
    public static ImageCollection GetTestResultImageList()
    {
        var states = TreeImageResourceHelper.GetMainStateImageList();
        var result = new ImageCollection { ImageSize = states.ImageSize };
        foreach (var key in new[] { "success", "partially", "failure", "none", "-", "success-none", "partially-none", "failure-none" })
            result.Images.Add(key == "-" ? new Bitmap(states.ImageSize.Width, states.ImageSize.Height) : states.Images[key], key);
        return result;
    }
}
