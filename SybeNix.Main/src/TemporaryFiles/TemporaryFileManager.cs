/*
 * Keeps one process-wide list of temporary items to delete later. Wrapper objects register
 * themselves when they are built, and callers can also register plain paths. Clear walks the lists
 * in a fixed order: wrappers first, then plain paths, then the paths marked for the recycle bin.
 */
namespace SybeNix.Main.TemporaryFiles;

using System;
using System.Collections.Generic;
using System.IO;

using ZetaShortPaths;

public class TemporaryFileManager
{
    private readonly List<ITemporaryFile> _temporaryFiles = new List<ITemporaryFile>();
    private readonly List<string> _temporaryFilesSimple = new List<string>();
    private readonly List<string> _temporaryFilesSimpleRecycleBin = new List<string>();

    private TemporaryFileManager() { }

    /// <summary>
    /// Created once when the type is first used. The private constructor prevents any other
    /// instance.
    /// </summary>
    private static TemporaryFileManager _instance = new TemporaryFileManager();

    public static TemporaryFileManager Instance => _instance;

    internal void Remember(ITemporaryFile file)
    {
        this._temporaryFiles.Add(file);
    }

    /// <summary>
    /// The flag only picks which list the path goes into. The same path can be added more than
    /// once.
    /// </summary>
    public void Remember(string filePath, bool deleteToRecycleBin = false)
    {
        if (deleteToRecycleBin)
        {
            this._temporaryFilesSimpleRecycleBin.Add(filePath);
        }
        else
        {
            this._temporaryFilesSimple.Add(filePath);
        }
    }

    public void Clear()
    {
        foreach (var temporaryFile in this._temporaryFiles)
        {
            temporaryFile.Delete();
        }
        foreach (var temporaryFile in this._temporaryFilesSimple)
        {
            ZspSafeFileOperations.SafeDeleteFile(temporaryFile);

        }
        // Each of these paths is removed with File.Delete, and any exception is swallowed so the
        // rest of the list is still processed.
        foreach (var temporaryFile in this._temporaryFilesSimpleRecycleBin)
        {
            try
            {
                File.Delete(temporaryFile);
            }
            catch (Exception)
            {
                // ignore
            }

        }
    }
}
