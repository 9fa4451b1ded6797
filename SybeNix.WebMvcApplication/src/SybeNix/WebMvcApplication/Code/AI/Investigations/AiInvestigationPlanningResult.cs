/*
 * Reports the outcome of planning an investigation as a status with an optional job, error and
 * existing-job flag. Each factory sets only the fields its status uses and leaves the rest at null
 * or false, so callers should check Status before reading Job or Error.
 */
using RuntimeWebMain.AI.Investigations;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Investigations;

public sealed record AiInvestigationPlanningResult(
	AiInvestigationPlanningStatus Status,
	AiInvestigationJob? Job = null,
	AiErrorModel? Error = null,
	bool WasExisting = false)
{
	/// <summary>
	/// WasExisting is set only by this factory, so the other factories always leave it false.
	/// </summary>
	public static AiInvestigationPlanningResult Available(AiInvestigationJob job, bool existing) =>
		new(AiInvestigationPlanningStatus.Available, job, WasExisting: existing);

	public static AiInvestigationPlanningResult NotMapped() =>
		new(AiInvestigationPlanningStatus.NotMapped);

	public static AiInvestigationPlanningResult Unavailable(AiErrorModel error) =>
		new(AiInvestigationPlanningStatus.Unavailable, Error: error);

	public static AiInvestigationPlanningResult Unauthorized() =>
		new(AiInvestigationPlanningStatus.Unauthorized);

	public static AiInvestigationPlanningResult Conflict() =>
		new(AiInvestigationPlanningStatus.Conflict);

	public static AiInvestigationPlanningResult Invalid() =>
		new(AiInvestigationPlanningStatus.Invalid);
}
