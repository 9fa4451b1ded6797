namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordDocumentPreparation
{
    /// <summary>
    /// Input to the preparation step: the document to be tagged in place.
    /// </summary>
    public sealed class WordDocumentPreparationInformation
    {
        #region Public properties

        public string WordDocumentFilePath { get; set; }

        #endregion
    }
}
