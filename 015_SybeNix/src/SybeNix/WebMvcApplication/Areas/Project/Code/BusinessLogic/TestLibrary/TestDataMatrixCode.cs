using SybeNix.Runtime.Code.Json;
using SybeNix.Runtime.Code.Managers.Model;
using SybeNix.Runtime.Code.Managers.Project;
using SybeNix.Runtime.Code.Managers.Repositories;
using SybeNixDbModel.Model;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// CombinationLimitExceeded caps the number of rows the matrix can expand into.
/// </summary>
public enum TestDataMatrixCode
{
	Succeeded,
	TargetNotFoundOrDenied,
	VariantsDisabled,
	Denied,
	SelectionRequired,
	InvalidValues,
	CombinationLimitExceeded,
	Conflict
}
