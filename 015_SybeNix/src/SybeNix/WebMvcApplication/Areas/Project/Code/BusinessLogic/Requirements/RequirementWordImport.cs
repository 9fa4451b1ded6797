using SybeNix.Runtime.Code.Json;
using SybeNix.Runtime.Code.Managers.Export;
using SybeNix.Runtime.Code.Managers.Module;
using SybeNix.Runtime.Code.Managers.Project;
using SybeNix.Runtime.Code.Managers.Repositories;
using SybeNix.Runtime.Code.Managers.Security;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNixDbModel.Model;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

/// <summary>
/// Staging only checks the input.
/// </summary>
public enum RequirementWordImportStageCode
{
	Succeeded,
	InvalidInput
}

/// <summary>
/// TargetChanged rejects an import when the target changed after staging.
/// </summary>
public enum RequirementWordImportCode
{
	Succeeded,
	InvalidRequest,
	InvalidSource,
	InvalidSelection,
	NotFoundOrDenied,
	TargetChanged
}
