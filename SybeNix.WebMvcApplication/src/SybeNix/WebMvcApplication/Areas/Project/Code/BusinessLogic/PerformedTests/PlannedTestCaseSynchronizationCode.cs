/*
 * Result codes for synchronizing planned test cases; Success is an alias of Succeeded with value
 * 0.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public enum PlannedTestCaseSynchronizationCode
{
	Succeeded,
	PlanNotFoundOrDenied,
	InvalidKind,
	SelectionRequired,
	BatchLimitExceeded,
	CandidateNotFoundOrDenied,
	EffectiveLimitExceeded,
	NoTargets,
	Success = Succeeded
}
