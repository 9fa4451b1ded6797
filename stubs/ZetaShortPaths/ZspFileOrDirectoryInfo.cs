// Stand-in for ZetaShortPaths: a path that is either a file or a folder, written from the callers in this repository.
namespace ZetaShortPaths;

/// <summary>
/// What exists on disk decides whether the path is a file or a folder; for a path that does not
/// exist the preferred type decides.
/// </summary>
public class ZspFileOrDirectoryInfo
{
    public enum PreferedType
    {
        File,
        Directory
    }

    private readonly PreferedType _preferedType;

    public ZspFileOrDirectoryInfo(string path) : this(path, PreferedType.File)
    {
    }

    public ZspFileOrDirectoryInfo(string path, PreferedType preferedType)
    {
        FullName = path;
        _preferedType = preferedType;
    }

    public ZspFileOrDirectoryInfo(DirectoryInfo directory) : this(directory?.FullName, PreferedType.Directory)
    {
    }

    public string FullName { get; }

    public bool IsDirectory => !string.IsNullOrEmpty(FullName) &&
        (System.IO.Directory.Exists(FullName) || (!System.IO.File.Exists(FullName) && _preferedType == PreferedType.Directory));

    public bool IsFile => !string.IsNullOrEmpty(FullName) && !IsDirectory;

    /// <summary>Whether a file or a folder stands at the path.</summary>
    public bool Exists => !string.IsNullOrEmpty(FullName) && (System.IO.File.Exists(FullName) || System.IO.Directory.Exists(FullName));

    public FileInfo File => IsFile ? new FileInfo(FullName) : null;

    public DirectoryInfo Directory => IsDirectory ? new DirectoryInfo(FullName) : null;

    public override string ToString() => FullName;
}
