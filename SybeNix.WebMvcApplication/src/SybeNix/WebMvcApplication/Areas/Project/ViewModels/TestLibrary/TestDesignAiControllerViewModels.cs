/*
 * Data shapes for the AI test-design endpoints: a commit result with counts and a replay flag, an
 * edit request for one data set and its values, and a status snapshot of an execution with its
 * techniques, variables, classes, data sets, warnings, sources and error or retry details.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed record TestDesignVariantCommitResponse(
	string Message,
	int AddedCount,
	int ExistingCount,
	int VariantCount,
	bool WasReplay );

public sealed class TestDesignDataSetEditRequest
{
	public string DataSetId { get; init; }
	public string ExpectedValidity { get; init; }
	/// <summary>
	/// Nullable, so a request may leave the value list out.
	/// </summary>
	public IReadOnlyList<TestDesignValueEditRequest>? Values { get; init; }
}

public sealed class TestDesignValueEditRequest
{
	public string VariableId { get; init; }
	public string ClassId { get; init; }
	public string Value { get; init; }
}

public sealed record TestDesignStatusResponse(
	Guid ExecutionId,
	AiExecutionStatus Status,
	bool CanCancel,
	bool IsOutdated,
	string Summary,
	bool RequiresHumanDecision,
	IReadOnlyList<TestDesignTechniqueResponse> Techniques,
	IReadOnlyList<TestDesignVariableResponse> Variables,
	IReadOnlyList<TestDesignClassResponse> EquivalenceClasses,
	IReadOnlyList<TestDesignDataSetResponse> DataSets,
	IReadOnlyList<TestDesignWarningResponse> Warnings,
	IReadOnlyList<TestDesignSourceResponse> Sources,
	string? ErrorCode,
	bool IsRetryable,
	int? RetryAfterSeconds,
	string? ProviderCaption,
	string? ModelCaption );

/// <summary>
/// Pairs a technique code with its caption.
/// </summary>
public sealed record TestDesignTechniqueResponse(
	string Code,
	string Caption );
