/*
 * Caption and user question for a delete confirmation.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Base
{
    public sealed class DeleteQueryInfos
    {
        #region Properties (2) 

        public string? DeleteButtonCaption { get; set; }
        public string? QuestionToUser { get; set; }

        #endregion Properties 
    }
}
