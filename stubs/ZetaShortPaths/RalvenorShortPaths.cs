// Stand-in: RalvenorShortPaths is the same path library under another name; its types hand on to ZetaShortPaths.
namespace RalvenorShortPaths;

public class ZspFileOrDirectoryInfo(string path) : ZetaShortPaths.ZspFileOrDirectoryInfo(path);

public static class ZspPathHelper
{
    public static string GetDriveOrShareAndDirectory(string filePath) => ZetaShortPaths.ZspPathHelper.GetDriveOrShareAndDirectory(filePath);
}
