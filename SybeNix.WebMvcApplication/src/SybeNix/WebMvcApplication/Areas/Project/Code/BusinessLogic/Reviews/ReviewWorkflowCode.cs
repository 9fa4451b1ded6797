
/*
 * Result codes and operations for the review workflow.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews;

public enum ReviewWorkflowCode
{
	Succeeded,
	FeatureDisabled,
	TargetNotFound,
	Denied,
	AlreadyInReview,
	NotInReview,
	ReviewGroupNotFound,
	InvalidTargetState,
	CommentTooShort,
	CommentTooLong,
	Unauthorized,
	ItemNotFound,
	UnsupportedItem,
	InvalidTransition,
	ReviewGroupRequired,
	CommentRequired,
	ExpectedRevisionRequired,
	ConcurrencyConflict,
	ItemUnavailable,
	UnexpectedFailure,
	/// <summary>
	/// Ok, Performed and Success share value 0 with Succeeded, so any of them compares equal to
	/// success.
	/// </summary>
	Ok = Succeeded,
	Performed = Succeeded,
	Success = Succeeded
}

public enum ReviewWorkflowOperation
{
	/// <summary>
	/// Start and StartReview, like Perform and Approve, are separate values and not aliases.
	/// </summary>
	Start,
	Perform,
	StartReview,
	Approve,
	RequestUpdate,
	ResetToDraft
}
