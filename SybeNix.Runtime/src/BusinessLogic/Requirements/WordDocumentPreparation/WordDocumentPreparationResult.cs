namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordDocumentPreparation
{
    /// <summary>
    /// Output of the preparation step: the number of headings that were tagged.
    /// </summary>
    public sealed class WordDocumentPreparationResult
    {
        #region Public properties

        public int ProcessedItemCount { get; internal set; }

        #endregion
    }
}
