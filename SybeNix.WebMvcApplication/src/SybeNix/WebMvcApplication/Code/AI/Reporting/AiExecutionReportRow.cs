/*
 * Holds one row of the reporting query as plain settable properties so the query mapper can fill
 * each one from the column of the same name. The enum-valued columns arrive as integers and are
 * converted to their enum types when the reporting store builds report items.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Reporting;

/// <summary>Database row for a joined AI execution and its optionally available usage/cost data.</summary>
internal sealed class AiExecutionReportRow
{
	public Guid ExecutionId
	{
		get;
		set;
	}

	public DateTime CreatedUtc
	{
		get;
		set;
	}

	public DateTime? StartedUtc
	{
		get;
		set;
	}

	public DateTime? CompletedUtc
	{
		get;
		set;
	}

	/// <summary>
	/// Stored as a raw integer; ToItem casts it directly to AiExecutionStatus, as it does for
	/// ProviderKind, DataZone and CallerKind.
	/// </summary>
	public int Status
	{
		get;
		set;
	}

	public string ScenarioId { get; set; } = string.Empty;

	public string ProfileId { get; set; } = string.Empty;

	public int ProviderKind
	{
		get;
		set;
	}

	public int DataZone
	{
		get;
		set;
	}

	public int CallerKind
	{
		get;
		set;
	}

	public string? UserReference
	{
		get;
		set;
	}

	public string? ProjectReference
	{
		get;
		set;
	}

	public string? CorrelationId
	{
		get;
		set;
	}

	/// <summary>
	/// The columns from InputTokens to CostSource come from the left-joined usage table, so they
	/// are all null for an execution that has no usage row.
	/// </summary>
	public long? InputTokens
	{
		get;
		set;
	}

	public long? OutputTokens
	{
		get;
		set;
	}

	public long? TotalTokens
	{
		get;
		set;
	}

	public long? ReasoningTokens
	{
		get;
		set;
	}

	public long? CacheReadTokens
	{
		get;
		set;
	}

	public long? CacheWriteTokens
	{
		get;
		set;
	}

	public decimal? CostAmount
	{
		get;
		set;
	}

	public string? CostCurrency
	{
		get;
		set;
	}

	public int? CostSource
	{
		get;
		set;
	}

	public int? ErrorCode
	{
		get;
		set;
	}
}
