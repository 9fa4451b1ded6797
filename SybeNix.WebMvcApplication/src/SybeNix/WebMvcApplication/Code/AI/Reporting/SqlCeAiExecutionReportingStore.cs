/*
 * Reads the most recent AI executions from the AI Admin database through Dapper and turns each row
 * into a report item. ListRecentAsync gets a connection from the injected factory and runs one
 * left-joined query, newest first, with a clamped row limit. It then maps each
 * AiExecutionReportRow through ToItem, which casts the integer columns back to their enums. The
 * work runs synchronously, and the finished array is wrapped in an already completed task.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Reporting;

/// <summary>
/// Reads bounded AI execution rows joined with optional usage/cost rows from the AI Admin database.
/// </summary>
public sealed class SqlCeAiExecutionReportingStore : IAiExecutionReportingStore
{
	private IAiAdminDatabaseConnectionFactory connectionFactory;

	/// <summary>
	/// Initializes the store.
	/// </summary>
	public SqlCeAiExecutionReportingStore(IAiAdminDatabaseConnectionFactory connectionFactory)
	{
		this.connectionFactory = connectionFactory;
	}

	/// <inheritdoc />
	public Task<IReadOnlyList<AiExecutionReportItem>> ListRecentAsync(
		int maximumCount,
		CancellationToken cancellationToken)
	{
		// Cancellation is checked only once, before the query; the query call itself is given no
		// token.
		cancellationToken.ThrowIfCancellationRequested();
		// Keeps the limit between 1 and 5000: a request for 0 or a negative count still returns at
		// most one row, and 20000 is cut to 5000.
		int boundedCount = Math.Clamp(maximumCount, 1, 5000);
		// The connection is disposed when the method returns, after ToArray has built the result.
		using var connection = connectionFactory.CreateConnection();
		var rows = connection.Query<AiExecutionReportRow>(
			"""
			SELECT
				e.[ExecutionId], e.[CreatedUtc], e.[StartedUtc], e.[CompletedUtc], e.[Status],
				e.[ScenarioId], e.[ProfileId], e.[ProviderKind], e.[DataZone], e.[CallerKind],
				e.[UserReference], e.[ProjectReference], e.[CorrelationId], e.[ErrorCode],
				u.[InputTokens], u.[OutputTokens], u.[TotalTokens], u.[ReasoningTokens],
				u.[CacheReadTokens], u.[CacheWriteTokens], u.[CostAmount], u.[CostCurrency], u.[CostSource]
			FROM [AiExecutions] e
			LEFT JOIN [AiExecutionUsage] u ON u.[ExecutionId] = e.[ExecutionId]
			ORDER BY e.[CreatedUtc] DESC LIMIT @MaximumCount
			""",
			new { MaximumCount = boundedCount });
		return Task.FromResult<IReadOnlyList<AiExecutionReportItem>>(rows.Select(ToItem).ToArray());
	}

	/// <summary>
	/// Copies each column one to one; CostSource stays null when there is no usage row, and
	/// otherwise its integer is cast to AiCostSource.
	/// </summary>
	private static AiExecutionReportItem ToItem(AiExecutionReportRow row)
	{
		return new AiExecutionReportItem
		{
			ExecutionId = row.ExecutionId,
			CreatedUtc = row.CreatedUtc,
			StartedUtc = row.StartedUtc,
			CompletedUtc = row.CompletedUtc,
			Status = (AiExecutionStatus)row.Status,
			ScenarioId = row.ScenarioId,
			ProfileId = row.ProfileId,
			ProviderKind = (AiProviderKind)row.ProviderKind,
			DataZone = (AiDataZone)row.DataZone,
			CallerKind = (AiCallerKind)row.CallerKind,
			UserReference = row.UserReference,
			ProjectReference = row.ProjectReference,
			CorrelationId = row.CorrelationId,
			InputTokens = row.InputTokens,
			OutputTokens = row.OutputTokens,
			TotalTokens = row.TotalTokens,
			ReasoningTokens = row.ReasoningTokens,
			CacheReadTokens = row.CacheReadTokens,
			CacheWriteTokens = row.CacheWriteTokens,
			CostAmount = row.CostAmount,
			CostCurrency = row.CostCurrency,
			CostSource = row.CostSource.HasValue ? (AiCostSource)row.CostSource.Value : null,
			ErrorCode = row.ErrorCode
		};
	}
}
