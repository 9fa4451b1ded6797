/*
 * Wraps a file path given by the caller and registers the wrapper with the shared temporary file
 * manager as soon as it is built. Delete removes just that one file.
 */
namespace SybeNix.Main.TemporaryFiles;

using System;

using ZetaShortPaths;

public class TemporaryFile : ITemporaryFile
{
    public TemporaryFile(string filePath)
    {
        this.FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
        TemporaryFileManager.Instance.Remember(this);
    }

    private string FilePath { get; }

    public void Delete()
    {
        ZspSafeFileOperations.SafeDeleteFile(this.FilePath);

    }
}
