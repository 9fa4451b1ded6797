// Stand-in for ZetaShortPaths: path helpers over System.IO, written from the callers in this repository.
namespace ZetaShortPaths;

public static class ZspPathHelper
{
    internal static readonly char[] Separators = ['/', '\\'];

    private static StringComparison PathComparison =>
        Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

    // The callers build Windows-style paths; on Unix a backslash is taken as a separator too.
    internal static string Normalize(string path) =>
        path == null || Path.DirectorySeparatorChar == '\\' ? path : path.Replace('\\', '/');

    /// <summary>
    /// Joins the non-empty parts with one separator between them; a later part never resets the
    /// path to its own root.
    /// </summary>
    public static string Combine(params string[] paths) => join(Path.DirectorySeparatorChar, paths, true);

    /// <summary>
    /// Joins URL parts with exactly one '/' between them.
    /// </summary>
    public static string CombineVirtual(params string[] paths) => join('/', paths, false);

    private static string join(char separator, string[] paths, bool normalize)
    {
        var result = string.Empty;
        foreach (var path in paths)
        {
            if (string.IsNullOrEmpty(path)) continue;
            var part = normalize ? Normalize(path) : path;
            result = result.Length == 0 ? part : result.TrimEnd(Separators) + separator + part.TrimStart(Separators);
        }
        return result;
    }

    public static DirectoryInfo CombineDirectory(string path, params string[] paths) =>
        new(Combine([path, .. paths]));

    public static string GetTempDirectoryPath() => Path.GetTempPath().TrimEnd(Separators);

    public static bool IsAbsolutePath(string path) => !string.IsNullOrEmpty(path) && Path.IsPathRooted(Normalize(path));

    public static string GetAbsolutePath(string path, string basePath)
    {
        path = Normalize(path);
        return Path.GetFullPath(Path.IsPathRooted(path) ? path : Combine(basePath, path));
    }

    /// <summary>
    /// Path of <paramref name="path"/> relative to the folder <paramref name="basePath"/>, without a
    /// leading ".\"; the same folder gives an empty string, another drive the full path.
    /// </summary>
    public static string GetRelativePath(string basePath, string path)
    {
        var from = Path.GetFullPath(Normalize(basePath)).TrimEnd(Separators).Split(Separators);
        var to = Path.GetFullPath(Normalize(path)).TrimEnd(Separators).Split(Separators);
        var common = 0;
        while (common < from.Length && common < to.Length && string.Equals(from[common], to[common], PathComparison))
            common++;
        if (common == 0)
            return string.Join(Path.DirectorySeparatorChar.ToString(), to);
        var parts = Enumerable.Repeat("..", from.Length - common).Concat(to.Skip(common));
        return string.Join(Path.DirectorySeparatorChar.ToString(), parts);
    }

    public static string GetParentPath(string path) => Path.GetDirectoryName(Normalize(path).TrimEnd(Separators));

    public static string GetDirectoryPathNameFromFilePath(string filePath) => Path.GetDirectoryName(Normalize(filePath));

    public static string GetDriveOrShareAndDirectory(string filePath) => Path.GetDirectoryName(Normalize(filePath));

    public static string GetFileNameFromFilePath(string filePath) => Path.GetFileName(Normalize(filePath));

    public static string GetNameWithExtension(string filePath) => Path.GetFileName(Normalize(filePath));

    public static string GetFileNameWithoutExtension(string filePath) => Path.GetFileNameWithoutExtension(Normalize(filePath));

    public static string GetNameWithoutExtension(string filePath) => Path.GetFileNameWithoutExtension(Normalize(filePath));

    /// <summary>
    /// The extension with its dot, e.g. ".png"; empty when there is none.
    /// </summary>
    public static string GetExtension(string filePath) => Path.GetExtension(Normalize(filePath));

    public static ZspSplittedPath SplitPath(string path) => string.IsNullOrEmpty(path) ? null : new ZspSplittedPath(Normalize(path));
}

public sealed class ZspSplittedPath(string path)
{
    public string DriveOrShareAndDirectory => Path.GetDirectoryName(path);

    /// <summary>
    /// The path without its drive, share or root, e.g. "data\a.txt" for "C:\data\a.txt".
    /// </summary>
    public string DirectoryAndNameWithExtension => path.Substring(Path.GetPathRoot(path)?.Length ?? 0);

    public string Extension => Path.GetExtension(path);
}
