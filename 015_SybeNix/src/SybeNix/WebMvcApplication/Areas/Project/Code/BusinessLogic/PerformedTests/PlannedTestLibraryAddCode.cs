using SybeNix.Runtime.Code.Json;
using SybeNix.Runtime.Code.Managers.Model;
using SybeNix.Runtime.Code.Managers.Project;
using SybeNix.Runtime.Code.Managers.Repositories;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// NothingCopied is returned when a valid request produced no copies.
/// </summary>
public enum PlannedTestLibraryAddCode
{
	Succeeded,
	TargetNotFoundOrDenied,
	InvalidRequest,
	SelectionRequired,
	BatchLimitExceeded,
	SourceNotFoundOrDenied,
	VariantRequired,
	VariantNotFoundOrDenied,
	NothingCopied
}
