namespace SybeNix.Runtime.Code.BusinessLogic.Reviews
{
    /// <summary>
    /// Calls of the review members that chapters and test cases implement explicitly.
    /// </summary>
    public static class ReviewableExtensions
    {
        extension(IReviewable item)
        {
            public ReviewItemState ReviewState
            {
                get => item.ReviewState;
                set => item.ReviewState = value;
            }

            public int ReviewUserGroupID => item.ReviewUserGroupID;

            public string UserReadableReviewItemEditState => item.UserReadableReviewItemEditState;

            public string ReviewMostRecentComment => item.ReviewMostRecentComment;
        }
    }
}
