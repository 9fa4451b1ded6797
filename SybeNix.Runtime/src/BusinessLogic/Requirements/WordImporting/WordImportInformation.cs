/*
 * Carries the caller's choices for one Word import: target folder, document and chapter IDs, the
 * Word file path, title prefix and suffix, which heading uniques to import (empty means all), how
 * existing chapters are handled and an optional review state.
 */
using SybeNix.Runtime.Code.BusinessLogic.Reviews;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting
{
    public sealed class WordImportInformation
    {
        public int ReqFolderID { get; set; }
        public int ReqDocumentID { get; set; }
        public int ReqChapterID { get; set; }
        public List<String> ChapterHeadlineUniquesToImport { get; private set; } = new List<string>();
        public String WordDocumentFilePath { get; set; }
        public string ChapterNamePrefix { get; set; }
        public string ChapterNameSuffix { get; set; }
        public ExistingChapterHandling ExistingChapterHandling { get; set; }
        public ReviewItemState? InitialReviewState { get; set; }
    }
}//end of namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting
