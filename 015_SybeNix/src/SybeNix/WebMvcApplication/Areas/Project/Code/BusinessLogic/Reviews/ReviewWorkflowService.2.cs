using SybeNix.Runtime.Code.Json;
using SybeNix.Runtime.Code.Managers;
using SybeNix.Runtime.Code.Managers.Model;
using SybeNix.Runtime.Code.Managers.Project;
using SybeNix.Runtime.Code.Managers.Repositories;
using SybeNix.Runtime.Code.Managers.Security;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews;

/// <summary>
/// The comment length checks have separate codes for too short and too long.
/// </summary>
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
	CommentTooLong
}

public enum ReviewWorkflowOperation
{
	Start,
	Perform
}
