/*
 * Counts the outcome of one Word import (successful exports, export errors, replaced and skipped
 * chapters) together with the target document ID and whether any replaced chapter had chained test
 * cases.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting
{
    public sealed class WordImportResult
    {       
        public Int32 ReqDocumentID { get; internal set; }
        public Int32 ImportErrorCount { get; internal set; }
        public Int32 ImportSuccessCount { get; internal set; }
		public Int32 ReplacedCount { get; internal set; }
		public Int32 SkippedCount { get; internal set; }
        public Boolean AreReplacedChaptersInUse { get; internal set; }
    }
}//end of namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting
