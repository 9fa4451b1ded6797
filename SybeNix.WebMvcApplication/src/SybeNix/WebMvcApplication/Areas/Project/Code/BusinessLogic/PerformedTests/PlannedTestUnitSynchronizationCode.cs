/*
 * Result codes for synchronizing planned test units. They match PlannedTestCaseSynchronizationCode
 * positions only up to CandidateNotFoundOrDenied (5), and there is no Success alias.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public enum PlannedTestUnitSynchronizationCode
{
	Succeeded,
	PlanNotFoundOrDenied,
	InvalidTarget,
	SelectionRequired,
	BatchLimitExceeded,
	CandidateNotFoundOrDenied,
	NoChangeAllowed,
	EffectiveLimitExceeded
}
