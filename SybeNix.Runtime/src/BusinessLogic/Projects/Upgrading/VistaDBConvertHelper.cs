namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading
{
    using System;
    using System.IO;
    using System.Linq;
    using ZetaShortPaths;

    using Ralvenor.VoyagerLibrary.Core.Tools;
    using VistaDB;
    using VistaDB.DDA;
    using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
    using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
    using SybeNix.Runtime.Code.Data.VistaDB;
    using Ralvenor.VoyagerLibrary.Core.Logging;

    /// <summary>
    /// Hilft bei VistaDB3/VistaDB-4/5 -> 6 Konvertierungen
    /// </summary>
    public static class VistaDBConvertHelper
    {
        /// <summary>
        /// Prüft, ob die VistaDB-6-Datei existiert und im Fall
        /// der VistaDB3/VistaDB-4/5-Dateien konvertiert wird; kann aufgerufen werden,
        /// bevor die Datenbank geöffnet oder erstellt wird
        /// </summary>
        /// <param name="baseFolderPath">Projekt-Verzeichnis beziehungsweise das der Metadatenbank</param>
        /// <returns>.vdbx-Datei oder null, wenn keine konvertiert wurde</returns>
        public static FileInfo? CheckConvertToVistaDBLatest(DirectoryInfo baseFolderPath)
        {
            return CheckConvertToVistaDBLatest(baseFolderPath, out _);
        }

        /// <summary>
        /// Prüft, ob die VistaDB-6-Datei existiert und im Fall von VistaDB3/VistaDB-4/5
        /// konvertiert wird; kann aufgerufen werden,
        /// bevor die Datenbank geöffnet oder erstellt wird
        /// </summary>
        /// <param name="baseFolderPath">Projekt-Verzeichnis beziehungsweise das der Metadatenbank</param>
        /// <param name="didConvert">Outputparameter: true, wenn eine Konvertierung von den alten Versionen oder ein Neupacken stattgefunden hat</param>
        /// <returns>.vdbx-Datei oder null, wenn keine konvertiert wurde</returns>
        public static FileInfo? CheckConvertToVistaDBLatest(DirectoryInfo baseFolderPath, out bool didConvert)
        {
            // Passes force, so conversion runs without a querier.
            return CheckConvertToVistaDBLatest(null, baseFolderPath, out didConvert, true);
        }

        /// <summary>
        /// Prüft, ob die VistaDB-6-Datei existiert und im Fall von VistaDB3/VistaDB-4/5
        /// konvertiert wird; kann aufgerufen werden,
        /// bevor die Datenbank geöffnet oder erstellt wird
        /// </summary>
        /// <param name="baseFolderPath">Projekt-Verzeichnis beziehungsweise das der Metadatenbank</param>
        /// <param name="didConvert">Outputparameter: true, wenn eine Konvertierung von den alten Versionen oder ein Neupacken stattgefunden hat</param>
        /// <returns>.vdbx-Datei oder null, wenn keine konvertiert wurde</returns>
        public static FileInfo? CheckConvertToVistaDBLatest(IAdoNetQuerier? querier, DirectoryInfo baseFolderPath, out bool didConvert, bool force = false)
        {
            didConvert = false;
            FileInfo? result = null;
            if (baseFolderPath != null)
            {
                // Without force, only a VistaDB querier triggers any work. A null folder returns
                // null with didConvert false.
                if (force || (querier is AdoNetVistaDBQuerier))
                {
                    bool foundVdbxFile = false;
                    // Each old file is renamed to .vdbx only when no .vdbx of that name exists.
                    // Otherwise the old file stays in place and the existing .vdbx is packed. With
                    // several old files, result is the last one processed.
                    foreach (var fiSrc in baseFolderPath.GetFiles("*.vdb3").Union(baseFolderPath.GetFiles("*.vdb4")).Union(baseFolderPath.GetFiles("*.vdb5")).ToList())
                    {
                        var fileNewVdbx = fiSrc.ChangeExtension(".vdbx");
                        if (!fileNewVdbx.SafeExists())
                        {
                            fiSrc.SafeMove(fileNewVdbx);
                        }
                        VistaDBHelper.SafePackDatabase(fileNewVdbx.FullName);
                        foundVdbxFile = true;
                        didConvert = true;
                        result = fileNewVdbx;
                    }

                    // Fallback when no old-format file was found: only the first matching file is
                    // probed.
                    if ((!foundVdbxFile) && (baseFolderPath.GetFiles("*.vdb?").FirstOrDefault() is FileInfo fiMeta3) && fiMeta3.SafeExists())
                    {
                        try
                        {
                            // Check SELECT...
                            var csb = new VistaDB.Provider.VistaDBConnectionStringBuilder();
                            csb.DataSource = fiMeta3.FullName;
                            // Exclusive access with pooling off, so no pooled connection keeps the
                            // file open when a pack follows.
                            csb.OpenMode = VistaDBDatabaseOpenMode.ExclusiveReadWrite;
                            csb.Pooling = false;
                            using (var conn = new VistaDB.Provider.VistaDBConnection(csb.ConnectionString))
                            {
                                conn.Open();
                                using (var cmd = new VistaDB.Provider.VistaDBCommand("SELECT COUNT(*) FROM [Settings]", conn))
                                {
                                    cmd.ExecuteScalar();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure, including failing to open the file, is treated as
                            // needing a pack. result stays null here even though didConvert
                            // becomes true.
                            LogCentral.Current.Warn(ex, $"Simple SELECT failed. Packing VistaDB '{fiMeta3}' now.");
                            VistaDBHelper.SafePackDatabase(fiMeta3.FullName);
                            didConvert = true;
                        }
                    }
                }
            }
            return result;
        }
    }
}
