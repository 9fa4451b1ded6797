// Stand-in for ZetaShortPaths: string, folder and file extension methods, written from the callers in this repository.
using System.Text;
using System.Text.RegularExpressions;

namespace ZetaShortPaths;

public static class ZspExtensions
{
    public static bool EqualsNoCase(this string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    public static int CompareNoCase(this string a, string b) => string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);

    public static bool StartsWithNoCase(this string s, string value) => s != null && value != null && s.StartsWith(value, StringComparison.OrdinalIgnoreCase);

    public static bool EndsWithNoCase(this string s, string value) => s != null && value != null && s.EndsWith(value, StringComparison.OrdinalIgnoreCase);

    public static bool ContainsNoCase(this string s, string value) => s != null && value != null && s.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;

    public static string ReplaceNoCase(this string s, string oldValue, string newValue) =>
        string.IsNullOrEmpty(s) || string.IsNullOrEmpty(oldValue)
            ? s
            : Regex.Replace(s, Regex.Escape(oldValue), (newValue ?? string.Empty).Replace("$", "$$"), RegexOptions.IgnoreCase);

    public static string IfNullOrEmpty(this string s, string fallback) => string.IsNullOrEmpty(s) ? fallback : s;

    public static bool EqualsNoCase(this DirectoryInfo a, DirectoryInfo b) =>
        a?.FullName.TrimEnd(ZspPathHelper.Separators).EqualsNoCase(b?.FullName.TrimEnd(ZspPathHelper.Separators)) ?? b == null;

    public static string Combine(this string path, params string[] paths) => ZspPathHelper.Combine([path, .. paths]);

    public static DirectoryInfo CombineDirectory(this DirectoryInfo folder, params string[] paths) => folder.FullName.CombineDirectory(paths);

    public static DirectoryInfo CombineDirectory(this string folderPath, params string[] paths) => new(ZspPathHelper.Combine([folderPath, .. paths]));

    public static FileInfo CombineFile(this DirectoryInfo folder, params string[] paths) => folder.FullName.CombineFile(paths);

    public static FileInfo CombineFile(this string folderPath, params string[] paths) => new(ZspPathHelper.Combine([folderPath, .. paths]));

    /// <summary>
    /// Creates the folder when missing and returns it.
    /// </summary>
    public static DirectoryInfo CheckCreate(this DirectoryInfo folder)
    {
        if (!folder.Exists)
        {
            folder.Create();
            folder.Refresh();
        }
        return folder;
    }

    /// <summary>
    /// Like <see cref="CheckCreate"/>, but a null folder is ignored.
    /// </summary>
    public static void SafeCheckCreate(this DirectoryInfo folder) => folder?.CheckCreate();

    public static FileInfo CopyTo(this FileInfo file, FileInfo destination, bool overwrite) => file.CopyTo(destination.FullName, overwrite);

    public static bool SafeExists(this DirectoryInfo folder) => folder != null && Directory.Exists(folder.FullName);

    public static bool SafeExists(this FileInfo file) => file != null && File.Exists(file.FullName);

    public static void SafeDelete(this DirectoryInfo folder) => ZspSafeFileOperations.SafeDeleteDirectory(folder);

    public static void SafeDelete(this FileInfo file) => ZspSafeFileOperations.SafeDeleteFile(file);

    /// <summary>
    /// True when the folder is gone afterwards.
    /// </summary>
    public static bool SafeDeleteDirectory(this DirectoryInfo folder) => folder.FullName.SafeDeleteDirectory();

    public static bool SafeDeleteDirectory(this string folderPath)
    {
        ZspSafeFileOperations.SafeDeleteDirectory(folderPath);
        return !Directory.Exists(folderPath);
    }

    public static void SafeDeleteContents(this DirectoryInfo folder) => ZspSafeFileOperations.SafeDeleteDirectoryContents(folder.FullName);

    public static bool IsEmpty(this DirectoryInfo folder) => ZspIOHelper.IsDirectoryEmpty(folder.FullName);

    public static void SafeMove(this FileInfo file, FileInfo destinationFile) => ZspSafeFileOperations.SafeMoveFile(file.FullName, destinationFile.FullName);

    /// <summary>
    /// The same file path with another extension; the file itself is not touched.
    /// </summary>
    public static FileInfo ChangeExtension(this FileInfo file, string extension) => new(Path.ChangeExtension(file.FullName, extension));

    public static byte[] ReadAllBytes(this FileInfo file) => File.ReadAllBytes(file.FullName);

    public static string ReadAllText(this FileInfo file, Encoding encoding) => File.ReadAllText(file.FullName, encoding);

    public static void WriteAllText(this FileInfo file, string text, Encoding encoding)
    {
        file.Directory?.CheckCreate();
        File.WriteAllText(file.FullName, text, encoding);
    }
}
