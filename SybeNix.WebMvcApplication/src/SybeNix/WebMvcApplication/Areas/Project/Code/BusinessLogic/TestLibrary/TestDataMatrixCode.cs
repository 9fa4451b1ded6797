
/*
 * Result codes for test data matrix changes; Ok is an alias of Succeeded.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public enum TestDataMatrixCode
{
	Succeeded,
	TargetNotFoundOrDenied,
	VariantsDisabled,
	Denied,
	SelectionRequired,
	InvalidValues,
	CombinationLimitExceeded,
	Conflict,
	Ok = Succeeded
}
