/*
 * Copies a folder tree recursively: each level creates the destination, descends into subfolders
 * first, then copies that level's files.
 */
namespace QuickUploader.RuntimeBase.Sys;

internal static class DirectoryHelper
{
    public static void CopyFilesRecursively(string sourceFolderPath, string destinationFolderPath)
    {
        CopyFilesRecursively(new DirectoryInfo(sourceFolderPath), new DirectoryInfo(destinationFolderPath));
    }

    public static void CopyFilesRecursively(DirectoryInfo source, DirectoryInfo destination)
    {
        // A missing source returns silently and creates nothing.
        if (!source.Exists)
        {
            return;
        }

        destination.Create();

        foreach (DirectoryInfo dir in source.GetDirectories())
        {
            CopyFilesRecursively(dir, destination.CreateSubdirectory(dir.Name));
        }

        foreach (FileInfo file in source.GetFiles())
        {
            // CopyTo without overwrite throws an IOException if the target file already exists.
            file.CopyTo(Path.Combine(destination.FullName, file.Name));
        }
    }
}
