/*
 * Copies a file to a uniquely named file in the temp folder when constructed, and deletes that
 * copy on Dispose. Callers work with FilePath while the original file may stay open elsewhere.
 */
using System;
using System.IO;
using ZetaShortPaths;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting
{
    public class TemporaryFileCloner : IDisposable
    {
        public TemporaryFileCloner(string documentFilePath)
        {
            // The Guid prefix keeps copies of the same file apart, so "Report.xlsx" becomes
            // "<guid>-Report.xlsx" in the temp folder.
            this.FilePath = ZspPathHelper.Combine(System.IO.Path.GetTempPath(), $"{Guid.NewGuid()}-{ZspPathHelper.GetNameWithExtension(documentFilePath)}");

            ZspSafeFileOperations.SafeCopyFile(documentFilePath, this.FilePath, true);
        }

        //--- IMPLEMENT IDisposable

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            doDispose();
        }

        //--- Class Methods

        private void doDispose()
        {
            ZspSafeFileOperations.SafeDeleteFile(FilePath);
        }

        public string FilePath { get; }
    }
}
