// Left out of the build: second copies of types that build elsewhere with all these members, kept beside ReviewWorkflowContracts.cs.
public enum ReviewWorkflowOperation
{
    StartReview,
    Approve,
    RequestUpdate,
    ResetToDraft
}

public enum ReviewWorkflowCode
{
    Succeeded,
    Unauthorized,
    ItemNotFound,
    UnsupportedItem,
    InvalidTransition,
    ReviewGroupRequired,
    CommentRequired,
    CommentTooShort,
    ExpectedRevisionRequired,
    ConcurrencyConflict,
    ItemUnavailable,
    UnexpectedFailure
}

public sealed record ReviewWorkflowGroup(int Id, string Name);
