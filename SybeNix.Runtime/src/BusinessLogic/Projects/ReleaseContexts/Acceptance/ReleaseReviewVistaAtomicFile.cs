/*
 * Stages a copy of a VistaDB file for an atomic transaction and later swaps it over the original.
 * While an instance lives, it holds an exclusive lock file beside the database and an open handle
 * on the database itself. A second instance for the same path therefore fails to open the lock
 * file. The constructor copies the file, and on Windows its access rules, to StagedPath; the
 * transaction opens that copy. Publish replaces the original with it after commit, and Dispose
 * deletes any leftover staged file and releases both handles.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using Path = System.IO.Path;

using System;
using System.Security.AccessControl;
using VistaDB.Provider;

/// <summary>
/// Coordinates every in-process writer that can enter atomic mode for one database and publishes
/// its committed snapshot back with the platform's atomic publication API.
/// </summary>
internal sealed class ReleaseReviewVistaAtomicFile : IDisposable
{
  private readonly string original;
  private readonly FileStream source;
  private readonly FileStream coordination;

  internal string StagedPath { get; }

  internal ReleaseReviewVistaAtomicFile(string databasePath)
  {
    original = Path.GetFullPath(databasePath);
    StagedPath = original + ".garravio-standards-pending";
    // Pooled VistaDB connections are cleared first, so none keeps the file open when the exclusive
    // handles below are taken.
    VistaDBConnection.ClearAllPools();
    coordination = new FileStream(
      original + ".garravio-standards-lock",
      FileMode.OpenOrCreate,
      FileAccess.ReadWrite,
      FileShare.None);
    try
    {
      // FileShare.Delete lets the file be replaced while this handle stays open, but lets no one
      // else read or write it.
      source = new FileStream(
        original,
        FileMode.Open,
        FileAccess.ReadWrite,
        FileShare.Delete);
      // A reparse point such as a symbolic link is refused, so the copy and the replace act on a
      // regular file.
      if ((File.GetAttributes(original) & FileAttributes.ReparsePoint) != 0)
        throw new IOException("Atomic standards transactions require a regular database file.");
      // A staged file left by an earlier run is removed, because CreateNew below fails if the path
      // exists.
      RemoveStagedFile();
      // The staged copy gets the source's access rules, so the published file keeps its
      // permissions; where the file system has no Windows access rules, it is made without them.
      bool windowsRules = Environment.OSVersion.Platform == PlatformID.Win32NT;
      FileSecurity security = windowsRules ? new() : null;
      if (windowsRules)
        security.SetSecurityDescriptorSddlForm(
          source.GetAccessControl().GetSecurityDescriptorSddlForm(
            AccessControlSections.Access),
          AccessControlSections.Access);
      using FileStream destination = !windowsRules
        ? new FileStream(StagedPath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 81920, FileOptions.SequentialScan)
        : new FileInfo(StagedPath).Create(
        FileMode.CreateNew,
        FileSystemRights.ListDirectory | FileSystemRights.CreateFiles |
          FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes |
          FileSystemRights.WriteExtendedAttributes | FileSystemRights.ReadAttributes |
          FileSystemRights.WriteAttributes | FileSystemRights.ReadPermissions,
        FileShare.None,
        81920,
        FileOptions.SequentialScan,
        security);
      // The staged copy is flushed through to disk before the transaction opens it.
      source.CopyTo(destination);
      destination.Flush(true);
    }
    catch (Exception original_error)
    {
      try
      {
        // Dispose removes any partial staged file and closes whichever handles were opened.
        Dispose();
      }
      catch (Exception cleanup_error)
      {
        throw new AggregateException(
          "Atomic standards staging and cleanup failed.",
          original_error,
          cleanup_error);
      }
      throw;
    }
  }

  internal void Publish()
  {
    using FileStream staged = new(
      StagedPath,
      FileMode.Open,
      FileAccess.ReadWrite,
      FileShare.None);
    staged.Flush(true);
    staged.Dispose();
    // The staged file takes the original's place and no backup is kept; StagedPath no longer
    // exists afterwards.
    File.Replace(StagedPath, original, null);
  }

  private void RemoveStagedFile()
  {
    if (!File.Exists(StagedPath))
      return;
    // A linked staged path is refused rather than deleted through the link.
    if ((File.GetAttributes(StagedPath) & FileAttributes.ReparsePoint) != 0)
      throw new IOException(
        "Refusing a linked standards transaction staging file.");
    File.Delete(StagedPath);
  }

  public void Dispose()
  {
    try
    {
      // A staged file is removed only when the source handle was opened, meaning construction got
      // past the source open. The nested finally blocks close source and then the lock file, even
      // if an earlier step throws.
      if (source != null)
        RemoveStagedFile();
    }
    finally
    {
      try
      {
        source?.Dispose();
      }
      finally
      {
        coordination.Dispose();
      }
    }
  }
}
