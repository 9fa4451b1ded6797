/*
 * Builds temporary file paths that each sit in their own new GUID-named subfolder of the system
 * temp directory, and registers each instance for cleanup. The helper methods create that folder
 * on disk and then either write content into it or hand back the folder alone.
 */
namespace SybeNix.Main.TemporaryFiles;

using System;
using System.IO;

using ZetaShortPaths;

public class TemporaryFileInTemporaryFolder : ITemporaryFile
{
    private readonly string _fullFilePath;

    public TemporaryFileInTemporaryFolder(string desiredFileNameWithExtension)
    {
        if (desiredFileNameWithExtension == null)
        {
            throw new ArgumentNullException(nameof(desiredFileNameWithExtension));
        }
        // The path looks like temp\<guid>\report.pdf, so two calls with the same file name never
        // clash. The folder is not created here.
        this._fullFilePath = ZspPathHelper.Combine(ZspPathHelper.GetTempDirectoryPath(), Guid.NewGuid().ToString(), desiredFileNameWithExtension);
        TemporaryFileManager.Instance.Remember(this);

    }

    public TemporaryFileInTemporaryFolder()
    {
        // With no name given, the file name is a second GUID with a .bin extension.
        this._fullFilePath = ZspPathHelper.Combine(ZspPathHelper.GetTempDirectoryPath(), Guid.NewGuid().ToString(), Guid.NewGuid().ToString() + ".bin");
        TemporaryFileManager.Instance.Remember(this);
    }

    public void Delete()
    {
        // Deletes the whole GUID folder, including anything else put in it, not just the file.
        ZspSafeFileOperations.SafeDeleteDirectory(this.FilePath.Directory);
    }

    public FileInfo FilePath => new FileInfo(this._fullFilePath);
}

public static class TemporaryFileInTemporaryFolderHelper
{
    public static string CreateFromContentWithExtension(byte[] content, string fileName)
    {
        var temporaryFileInTemporaryFolder = new TemporaryFileInTemporaryFolder(fileName);
        // The GUID folder does not exist yet, so it must be created before WriteAllBytes, or the
        // write would fail.
        if (!temporaryFileInTemporaryFolder.FilePath.Directory.Exists)
        {
            temporaryFileInTemporaryFolder.FilePath.Directory.Create();
        }
        File.WriteAllBytes(temporaryFileInTemporaryFolder.FilePath.FullName, content);
        return temporaryFileInTemporaryFolder.FilePath.FullName;
    }

    public static string CreateFolderOnly()
    {
        var temporaryFileInTemporaryFolder = new TemporaryFileInTemporaryFolder();
        if (!temporaryFileInTemporaryFolder.FilePath.Directory.Exists)
        {
            temporaryFileInTemporaryFolder.FilePath.Directory.Create();
        }

        // handle above is a folder, strangely it's a FileInfo but we don't write the file. We only generate the folder.
        return temporaryFileInTemporaryFolder.FilePath.DirectoryName;
    }
}
