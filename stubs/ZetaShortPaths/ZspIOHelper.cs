// Stand-in for ZetaShortPaths: folder listing helpers over System.IO, written from the callers in this repository.
namespace ZetaShortPaths;

public static class ZspIOHelper
{
    /// <summary>
    /// The files directly in the folder that match the pattern; none when the folder is missing.
    /// </summary>
    public static FileInfo[] GetFiles(string folderPath, string searchPattern) => GetFiles(new DirectoryInfo(folderPath), searchPattern);

    public static FileInfo[] GetFiles(DirectoryInfo folder, string searchPattern) => folder.Exists ? folder.GetFiles(searchPattern) : [];

    public static DirectoryInfo[] GetDirectories(string folderPath, string searchPattern) => GetDirectories(new DirectoryInfo(folderPath), searchPattern);

    public static DirectoryInfo[] GetDirectories(DirectoryInfo folder, string searchPattern) => folder.Exists ? folder.GetDirectories(searchPattern) : [];

    public static long GetFileLength(string filePath) => new FileInfo(filePath).Length;

    public static bool IsDirectoryEmpty(string folderPath) => !Directory.EnumerateFileSystemEntries(folderPath).Any();
}
