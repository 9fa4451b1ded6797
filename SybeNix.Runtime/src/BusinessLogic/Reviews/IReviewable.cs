/*
 * Declares what a reviewable item exposes: its ID, table, template folder, name, parent path,
 * readable type and edit state. It also has a settable review state, users, group and latest
 * comment.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.Reviews
{
    public interface IReviewable
    {
        int ReviewItemID { get; }
        string ReviewItemTableName { get; }
        string ReviewItemTemplateFolderName { get; }
        string ReviewItemName { get; }
        string ReviewItemVisualParentPath { get; }
        string ReviewItemUserReadableType { get; }
        string UserReadableReviewItemEditState { get; }

        ReviewItemState ReviewState { get; set; }

        /// <summary>
        /// The starter, reviewer and group are plain int IDs.
        /// </summary>
        int ReviewStarterUserID { get; set; }
        int ReviewUserID { get; set; }
        int ReviewUserGroupID { get; set; }
        string ReviewMostRecentComment { get; set; }
    }
}
