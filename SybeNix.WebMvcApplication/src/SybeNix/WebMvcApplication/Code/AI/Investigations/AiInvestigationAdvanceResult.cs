/*
 * Carries the job after an advance attempt, plus step-ran and busy flags.
 */
using RuntimeWebMain.AI.Investigations;

namespace SybeNix.WebMvcApplication.Code.AI.Investigations;

public sealed record AiInvestigationAdvanceResult(
	AiInvestigationJob Job,
	bool ExecutedStep,
	bool IsBusy);
