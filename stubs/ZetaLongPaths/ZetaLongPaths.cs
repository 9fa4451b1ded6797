// Stand-in for ZetaLongPaths: file and folder types and helpers over System.IO, written from the callers in this repository.
// .NET and Mono handle long paths themselves, so the work is handed on to the ZetaShortPaths stand-in.
using ZetaShortPaths;

namespace ZetaLongPaths;

public sealed class ZlpFileInfo(string fullName)
{
    private readonly FileInfo _info = new(fullName);

    public string FullName => _info.FullName;

    public string Name => _info.Name;

    public bool Exists => _info.Exists;

    public void Refresh() => _info.Refresh();

    public void Delete() => _info.Delete();

    public byte[] ReadAllBytes() => File.ReadAllBytes(FullName);

    public override string ToString() => FullName;
}

public sealed class ZlpDirectoryInfo(string fullName)
{
    private readonly DirectoryInfo _info = new(fullName);

    public string FullName => _info.FullName;

    public string Name => _info.Name;

    public bool Exists => _info.Exists;

    public ZlpFileInfo[] GetFiles(string searchPattern) => ZlpIOHelper.GetFiles(FullName, searchPattern);

    public ZlpFileInfo CombineFile(string fileName) => new(ZlpPathHelper.Combine(FullName, fileName));

    public static implicit operator DirectoryInfo(ZlpDirectoryInfo folder) => folder == null ? null : new DirectoryInfo(folder.FullName);

    public ZlpDirectoryInfo[] GetDirectories() => _info.GetDirectories().Select(d => new ZlpDirectoryInfo(d.FullName)).ToArray();

    public override string ToString() => FullName;
}

public static class ZlpPathHelper
{
    public static string Combine(params string[] paths) => ZspPathHelper.Combine(paths);

    public static string CombineVirtual(params string[] paths) => ZspPathHelper.CombineVirtual(paths);

    public static string GetFullPath(string path) => Path.GetFullPath(ZspPathHelper.Combine(path));

    public static string GetParentPath(string path) => ZspPathHelper.GetParentPath(path);

    public static string GetDirectoryPathNameFromFilePath(string filePath) => ZspPathHelper.GetDirectoryPathNameFromFilePath(filePath);

    public static string GetFileNameFromFilePath(string filePath) => ZspPathHelper.GetFileNameFromFilePath(filePath);

    public static string GetExtension(string filePath) => ZspPathHelper.GetExtension(filePath);
}

public static class ZlpIOHelper
{
    public static bool FileExists(string filePath) => File.Exists(filePath);

    public static bool DirectoryExists(string folderPath) => Directory.Exists(folderPath);

    public static byte[] ReadAllBytes(string filePath) => File.ReadAllBytes(filePath);

    /// <summary>
    /// The files directly in the folder that match the pattern; none when the folder is missing.
    /// </summary>
    public static ZlpFileInfo[] GetFiles(string folderPath, string searchPattern) =>
        ZspIOHelper.GetFiles(folderPath, searchPattern).Select(f => new ZlpFileInfo(f.FullName)).ToArray();
}

public static class ZlpExtensions
{
    public static bool EqualsNoCase(this string a, string b) => ZspExtensions.EqualsNoCase(a, b);

    public static int CompareNoCase(this string a, string b) => ZspExtensions.CompareNoCase(a, b);

    public static ZlpFileInfo CombineFile(this ZlpDirectoryInfo folder, string fileName) => new(ZspPathHelper.Combine(folder.FullName, fileName));

    public static byte[] ReadAllBytes(this ZlpFileInfo file) => File.ReadAllBytes(file.FullName);
}

/// <summary>
/// Thrown when all retries failed; the last exception is the inner exception.
/// </summary>
public sealed class ZlpSimpleFileAccessProtectorException(string message, Exception innerException) : Exception(message, innerException);

public static class ZlpSimpleFileAccessProtector
{
    /// <summary>
    /// Runs the action, retrying it a few times when it throws.
    /// </summary>
    public static void Protect(Action action)
    {
        try
        {
            ZspSimpleFileAccessProtector.Protect(action);
        }
        catch (ZspSimpleFileAccessProtectorException x)
        {
            throw new ZlpSimpleFileAccessProtectorException(x.Message, x.InnerException);
        }
    }
}
