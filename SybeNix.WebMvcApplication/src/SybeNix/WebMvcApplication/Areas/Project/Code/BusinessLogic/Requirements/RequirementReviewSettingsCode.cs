
/*
 * Result codes for requirement review settings; Updated is an alias of Succeeded.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

internal enum RequirementReviewSettingsCode
{
	Succeeded,
	Disabled,
	NotFound,
	Denied,
	Conflict,
	InvalidGroup,
	Updated = Succeeded
}
