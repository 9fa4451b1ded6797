// Stand-in for ZetaShortPaths: file operations over System.IO, written from the callers in this repository.
using System.Diagnostics;

namespace ZetaShortPaths;

/// <summary>
/// "Safe" means: a missing file or folder is no error, read-only attributes do not stop a delete
/// or an overwrite, and a delete that still fails is only traced, never thrown.
/// </summary>
public static class ZspSafeFileOperations
{
    public static bool SafeFileExists(string filePath) => File.Exists(filePath);

    public static bool SafeDirectoryExists(string folderPath) => Directory.Exists(folderPath);

    public static void SafeDeleteFile(FileInfo file)
    {
        if (file != null) SafeDeleteFile(file.FullName);
    }

    public static void SafeDeleteFile(string filePath) => tryDelete(filePath, () =>
    {
        if (!File.Exists(filePath)) return;
        File.SetAttributes(filePath, FileAttributes.Normal);
        File.Delete(filePath);
    });

    public static void SafeDeleteDirectory(DirectoryInfo folder)
    {
        if (folder != null) SafeDeleteDirectory(folder.FullName);
    }

    public static void SafeDeleteDirectory(string folderPath) => tryDelete(folderPath, () =>
    {
        if (!Directory.Exists(folderPath)) return;
        clearReadOnly(folderPath);
        Directory.Delete(folderPath, true);
    });

    /// <summary>
    /// Deletes all files and sub folders, keeping the folder itself.
    /// </summary>
    public static void SafeDeleteDirectoryContents(string folderPath)
    {
        if (!Directory.Exists(folderPath)) return;
        foreach (var file in Directory.GetFiles(folderPath)) SafeDeleteFile(file);
        foreach (var folder in Directory.GetDirectories(folderPath)) SafeDeleteDirectory(folder);
    }

    public static void SafeCopyFile(FileInfo sourceFile, FileInfo destinationFile, bool overwrite) =>
        SafeCopyFile(sourceFile.FullName, destinationFile.FullName, overwrite);

    /// <summary>
    /// Creates the destination folder when missing; an existing destination is only replaced when
    /// <paramref name="overwrite"/> is true, else File.Copy throws.
    /// </summary>
    public static void SafeCopyFile(string sourceFilePath, string destinationFilePath, bool overwrite)
    {
        prepareDestination(destinationFilePath, overwrite);
        File.Copy(sourceFilePath, destinationFilePath, overwrite);
    }

    /// <summary>
    /// Moves the file, replacing an existing destination file.
    /// </summary>
    public static void SafeMoveFile(string sourceFilePath, string destinationFilePath)
    {
        prepareDestination(destinationFilePath, true);
        if (File.Exists(destinationFilePath)) File.Delete(destinationFilePath);
        File.Move(sourceFilePath, destinationFilePath);
    }

    private static void prepareDestination(string destinationFilePath, bool overwrite)
    {
        var folderPath = Path.GetDirectoryName(Path.GetFullPath(destinationFilePath));
        if (!string.IsNullOrEmpty(folderPath)) Directory.CreateDirectory(folderPath);
        if (overwrite && File.Exists(destinationFilePath)) File.SetAttributes(destinationFilePath, FileAttributes.Normal);
    }

    private static void clearReadOnly(string folderPath)
    {
        foreach (var file in Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories))
            File.SetAttributes(file, FileAttributes.Normal);
    }

    private static void tryDelete(string path, Action delete)
    {
        if (string.IsNullOrEmpty(path)) return;
        try
        {
            delete();
        }
        catch (Exception x) when (x is IOException or UnauthorizedAccessException)
        {
            Trace.TraceWarning($"Could not delete '{path}': {x.Message}");
        }
    }
}
