/*
 * Carries the path of the file written by the Word export.
 */
using System.IO;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordExporting
{
    public sealed class WordExportResult
    {
        #region Public properties

        public required FileInfo ExportedToFilePath { get; init; }

        #endregion
    }
}
