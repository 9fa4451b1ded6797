
/*
 * Result codes and operations for changing an existing test run. The first seven codes match
 * TestRunCreationCode positions, and there is no Success alias.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public enum TestRunLifecycleCode
{
	Succeeded,
	TargetNotFoundOrDenied,
	TitleRequired,
	TitleTooLong,
	EnvironmentRequired,
	EnvironmentTooLong,
	EnvironmentNotAllowed,
	InvalidDateRange,
	CloneModeNotAllowed,
	ActiveRunConflict,
	ResultsIncomplete,
	LifecycleTransitionDenied,
	ReopeningNotAllowed,
	ConcurrencyConflict
}

public enum TestRunLifecycleOperation
{
	Update,
	Clone,
	Finish,
	Reopen,
	Delete
}
