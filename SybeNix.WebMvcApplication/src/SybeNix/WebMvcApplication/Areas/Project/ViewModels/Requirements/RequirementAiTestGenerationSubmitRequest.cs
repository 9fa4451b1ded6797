/*
 * Shapes an AI test generation submission for a requirement and the reply naming the resulting
 * execution, its status and creation time.
 */
using System;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementAiTestGenerationSubmitRequest
{
	public int RequirementId
	{
		get;
		init;
	}

	public Guid ClientRequestId
	{
		get;
		init;
	}

	public string Focus
	{
		get;
		init;
	}

	/// <summary>
	/// Stays 5 when the caller leaves it unset.
	/// </summary>
	public int RequestedCandidateCount
	{
		get;
		init;
	} = 5;
}

public sealed record RequirementAiTestGenerationSubmitResponse(
	Guid ExecutionId,
	AiExecutionStatus Status,
	DateTime CreatedUtc);
