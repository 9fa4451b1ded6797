namespace SybeNix.Main.Project.TestResults;

/// <summary>A web page that shows a color, its shades and matching colors, opened from the test result's color menus.</summary>
public static class OnlineColorTool
{
    public static string GetUrl(Color color) => $"https://www.colorhexa.com/{color.R:x2}{color.G:x2}{color.B:x2}";
}
