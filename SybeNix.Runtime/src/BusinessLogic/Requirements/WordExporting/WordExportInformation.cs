/*
 * Selects what to export and where: a positive chapter ID wins over a document ID, and the file
 * path is required.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordExporting
{
    public sealed class WordExportInformation
    {
        #region Public properties

        public int DocumentID { get; init; }

        public int ChapterID { get; init; }

        public required string WordDocumentFilePath { get; init; }
        #endregion
    }
}
