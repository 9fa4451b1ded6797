using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Reporting;

/// <summary>
/// Flattened read model combining one execution audit row with its usage/cost row.
/// </summary>
public sealed class AiExecutionReportItem
{
	/// <summary>
	/// Gets the public execution identifier.
	/// </summary>
	public Guid ExecutionId
	{
		// Kept as a Guid here; the CSV export writes it in the hyphenated "D" form.
		get;
		init;
	}

	/// <summary>
	/// Gets the creation timestamp in UTC.
	/// </summary>
	public DateTime CreatedUtc
	{
		get;
		init;
	}

	/// <summary>
	/// Gets the provider request start timestamp in UTC when a provider call was attempted.
	/// </summary>
	public DateTime? StartedUtc
	{
		get;
		init;
	}

	/// <summary>
	/// Gets the AI call lifecycle completion timestamp in UTC.
	/// </summary>
	public DateTime? CompletedUtc
	{
		get;
		init;
	}

	/// <summary>
	/// Gets the optional request-start to lifecycle-completion duration in milliseconds.
	/// </summary>
	public long? DurationMilliseconds
	{
		get
		{
			// Null when either timestamp is missing, for example when no provider call was
			// attempted. A negative span from clock skew is clamped to 0; a start at 10:00:00.000
			// and completion at 10:00:01.250 give 1250.
			return !StartedUtc.HasValue || !CompletedUtc.HasValue
				? null
				: Math.Max(0, (long)(CompletedUtc.Value - StartedUtc.Value).TotalMilliseconds);
		}
	}

	/// <summary>
	/// Gets the execution lifecycle status.
	/// </summary>
	public AiExecutionStatus Status
	{
		get;
		init;
	}

	/// <summary>
	/// Gets the scenario identifier.
	/// </summary>
	public string ScenarioId { get; init; } = string.Empty;

	/// <summary>
	/// Gets the profile identifier.
	/// </summary>
	public string ProfileId { get; init; } = string.Empty;

	/// <summary>
	/// Gets the persisted provider kind.
	/// </summary>
	public AiProviderKind ProviderKind
	{
		get;
		init;
	}

	/// <summary>
	/// Gets the persisted data zone.
	/// </summary>
	public AiDataZone DataZone
	{
		get;
		init;
	}

	/// <summary>
	/// Gets the persisted caller kind.
	/// </summary>
	public AiCallerKind CallerKind
	{
		get;
		init;
	}

	/// <summary>
	/// Gets the hashed user reference.
	/// </summary>
	public string? UserReference
	{
		// Holds a hashed reference rather than a user identity, so the export carries only the
		// hash.
		get;
		init;
	}

	/// <summary>
	/// Gets the hashed project reference.
	/// </summary>
	public string? ProjectReference
	{
		get;
		init;
	}

	/// <summary>
	/// Gets the correlation identifier.
	/// </summary>
	public string? CorrelationId
	{
		get;
		init;
	}

	/// <summary>
	/// Gets optional input tokens.
	/// </summary>
	public long? InputTokens
	{
		get;
		init;
	}

	/// <summary>
	/// Gets optional output tokens.
	/// </summary>
	public long? OutputTokens
	{
		get;
		init;
	}

	/// <summary>
	/// Gets optional total tokens.
	/// </summary>
	public long? TotalTokens
	{
		get;
		init;
	}

	/// <summary>
	/// Gets optional reasoning tokens.
	/// </summary>
	public long? ReasoningTokens
	{
		get;
		init;
	}

	/// <summary>
	/// Gets optional cache-read tokens.
	/// </summary>
	public long? CacheReadTokens
	{
		get;
		init;
	}

	/// <summary>
	/// Gets optional cache-write tokens.
	/// </summary>
	public long? CacheWriteTokens
	{
		get;
		init;
	}

	/// <summary>
	/// Gets optional cost amount.
	/// </summary>
	public decimal? CostAmount
	{
		// Null when the execution has no usage row, since the store fills usage and cost fields
		// from a left join.
		get;
		init;
	}

	/// <summary>
	/// Gets optional cost currency code.
	/// </summary>
	public string? CostCurrency
	{
		get;
		init;
	}

	/// <summary>
	/// Gets optional cost source.
	/// </summary>
	public AiCostSource? CostSource
	{
		get;
		init;
	}

	/// <summary>
	/// Gets the optional bounded non-sensitive error code.
	/// </summary>
	public int? ErrorCode
	{
		// Written as a number in exports, never as text.
		get;
		init;
	}
}
