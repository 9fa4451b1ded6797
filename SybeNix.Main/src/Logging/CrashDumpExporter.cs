/*
 * Copies every top-level file of the "SybeNix5CrashDumps" folder under LocalApplicationData into
 * the given folder, overwriting files with the same name, and yields each copy's full path. It is
 * an iterator: nothing is created or copied until the caller enumerates. If the dump folder does
 * not exist, it yields nothing.
 */
using System.Collections.Generic;
using System.IO;
using ZetaShortPaths;

namespace SybeNix.Main.Logging;

public static class CrashDumpExporter
{
    private static DirectoryInfo crashDumpsFilePath => ZspPathHelper.CombineDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "SybeNix5CrashDumps");

    public static System.Collections.Generic.IEnumerable<string> ExportToFolder(DirectoryInfo tempFolderPath)
    {
        tempFolderPath.CheckCreate();
        if(crashDumpsFilePath.Exists)
        {
            foreach(FileInfo item in crashDumpsFilePath.GetFiles())
            {
                FileInfo tempFilePath = tempFolderPath.CombineFile(item.Name);
                item.CopyTo(tempFilePath, true);
                yield return tempFilePath.FullName;
            }
        }
    }
}
