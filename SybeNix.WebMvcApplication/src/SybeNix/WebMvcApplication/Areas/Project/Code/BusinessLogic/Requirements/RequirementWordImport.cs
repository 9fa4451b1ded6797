/*
 * Stage and result codes for importing requirements from Word. The stage enum knows only success
 * and invalid input.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

public enum RequirementWordImportStageCode
{
	Succeeded,
	InvalidInput
}

public enum RequirementWordImportCode
{
	Succeeded,
	InvalidRequest,
	InvalidSource,
	InvalidSelection,
	NotFoundOrDenied,
	TargetChanged,
	Success = Succeeded
}
