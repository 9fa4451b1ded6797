/*
 * Execution modes, selection modes and result codes for creating a test run.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public enum TestRunCreationExecutionMode
{
	CreateOnly,
	OpenForExecution,
	/// <summary>
	/// CreateAndStart is the same value as OpenForExecution (1), so both names select one mode.
	/// </summary>
	CreateAndStart = OpenForExecution
}

public enum TestRunCreationSelectionMode
{
	All,
	Selected
}

public enum TestRunCreationCode
{
	Succeeded,
	TargetNotFoundOrDenied,
	TitleRequired,
	TitleTooLong,
	EnvironmentRequired,
	EnvironmentTooLong,
	EnvironmentNotAllowed,
	ActiveRunConflict,
	InvalidSelectionMode,
	CaseSelectionRequired,
	CaseBatchLimitExceeded,
	CaseNotFoundOrDenied,
	EffectiveCaseLimitExceeded,
	VariantSelectionRequired,
	VariantBatchLimitExceeded,
	VariantNotFoundOrDenied,
	NoEffectiveCases,
	DataRowSelectionInvalid,
	/// <summary>
	/// Success and Prepared equal Succeeded (0). The case and variant codes form parallel
	/// selection-required, batch-limit and not-found triples.
	/// </summary>
	Success = Succeeded,
	Prepared = Succeeded
}
