/*
 * Wraps a backup zip's FileInfo and exposes its project name, size and last-write date for
 * display. Each property first checks whether the file exists and falls back to an empty string,
 * zero or DateTime.MinValue when it does not. The formatted properties build on FileSize and
 * FileChangeDate.
 */
using System;
using System.IO;
using SybeNix.Runtime.Code.BackupAndRestore.Backup;
using SybeNix.RuntimeBase.Code.Sys;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

namespace SybeNix.Main.Backup;

/// <summary>
/// Presentation model for a backup zip file on disk.
/// Keeps DateTime semantics instead of storing pre-formatted date strings.
/// </summary>
sealed class BackupArchiveFileInfo
{
  public BackupArchiveFileInfo(FileInfo file)
  {
    File = file;
  }

  public FileInfo File { get; }

  public string Name
  {
    get
    {
      if (!File.Exists)
      {
        return string.Empty;
      }

      // The project name is derived from the zip file name alone; the archive's contents are never
      // read.
      return ProjectBackupController.ExtractWebProjectNameFromZipFileName(File.Name, true);
    }
  }

  public long FileSize
  {
    get
    {
      if (!File.Exists)
      {
        return 0;
      }

      return File.Length;
    }
  }

  public DateTime FileChangeDate
  {
    get
    {
      if (!File.Exists)
      {
        return DateTime.MinValue;
      }

      return File.LastWriteTime;
    }
  }

  public string PrintableFileSize
  {
    get
    {
      if (!File.Exists)
      {
        return string.Empty;
      }

      return StringHelper.FormatFileSize(FileSize);
    }
  }

  public string FormattedFileChangeDate
  {
    get
    {
      var date = FileChangeDate;

      // This catches the DateTime.MinValue sentinel that FileChangeDate returns for a missing
      // file, so no relative "ago" text is built for it.
      if (date <= DateTime.MinValue)
      {
        return string.Empty;
      }

      return FormattingHelperLanguageAware.FormatAgo(date, true);
    }
  }
}
