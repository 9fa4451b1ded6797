/*
 * Copies the outcome of a finished AI execution onto the pending chat turn that started it, using
 * the caller's connection and transaction. Synchronize reads the execution, its encrypted payloads
 * and the owning turn in one query. It decrypts the payloads under the execution purpose and turns
 * them into answer or error text through ProjectAiChatExecutionText. It then writes that text back
 * encrypted under the chat-history purpose. SynchronizePending repeats this for each turn still
 * marked pending, and the turn update filters on the pending status, so a turn that has already
 * left pending is not overwritten.
 */
using System.Data;
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;

/// <summary>
/// Spiegelt den bereits im zentralen Store persistierten Ausführungszustand auf
/// den nutzergebundenen Verlaufsturn. Fehler und Abbruch bleiben dadurch auch
/// ohne Resultvertrag sichtbar.
/// </summary>
internal sealed class AiProjectChatExecutionProjection
{
	/// <summary>
	/// Decrypts the result and error payloads stored for executions; its purpose string must match
	/// the one used when they were written, or Unprotect fails.
	/// </summary>
	private readonly IDataProtector executionProtector;
	/// <summary>
	/// Encrypts the answer and error text for the chat-history columns; with separate purposes,
	/// neither protector can unprotect the other's data.
	/// </summary>
	private readonly IDataProtector chatProtector;

	public AiProjectChatExecutionProjection(IDataProtectionProvider protection)
	{
		this.executionProtector = protection.CreateProtector(
			"SybeNixManagement.AI.ExecutionPayloads.v1");
		this.chatProtector = protection.CreateProtector("SybeNixManagement.AI.ProjectChatHistory.v1");
	}

	public void Synchronize(IDbConnection db, IDbTransaction transaction, Guid executionId)
	{
		// Returns a row only when the turn is still pending and its chat belongs to the same
		// project and user as the execution; the left join gives null payload columns when no
		// payload row exists.
		var row = db.QuerySingleOrDefault<ProjectionRow>(
			"SELECT t.[TurnId], t.[ChatId], e.[Status], e.[CompletedUtc], e.[ErrorCode],\r\n" +
			"       p.[ProtectedResult], p.[ProtectedError]\r\n" +
			"FROM [AiExecutions] e\r\n" +
			"INNER JOIN [AiProjectChatTurns] t ON t.[ExecutionId] = e.[ExecutionId]\r\n" +
			"INNER JOIN [AiProjectChats] c ON c.[ChatId] = t.[ChatId]\r\n" +
			"LEFT JOIN [AiExecutionPayloads] p ON p.[ExecutionId] = e.[ExecutionId]\r\n" +
			"WHERE e.[ExecutionId] = @ExecutionId AND t.[Status] = @Pending\r\n" +
			"AND c.[ProjectReference] = e.[ProjectReference] AND c.[UserReference] = e.[UserReference]",
			new { ExecutionId = executionId, Pending = (int)ProjectAiChatTurnStatus.Pending },
			transaction);
		// No matching row, or a status above zero but below Succeeded, leaves the turn pending for
		// a later call; status zero and each status from Succeeded upward continue.
		if (row is null ||
			row.Status is > 0 and < (int)AiExecutionStatus.Succeeded)
		{
			return;
		}

		var result = Unprotect<AiExecutionResultModel>(row.ProtectedResult);
		// A Succeeded execution whose result payload is missing or blank is not deliverable and
		// ends as Failed below.
		bool deliverable = row.Status == (int)AiExecutionStatus.Succeeded && result is not null;
		// Succeeded with a result gives Succeeded, Cancelled gives Cancelled, and Succeeded
		// without a result or any other finished status gives Failed.
		var status = deliverable
			? ProjectAiChatTurnStatus.Succeeded
			: row.Status == (int)AiExecutionStatus.Cancelled
				? ProjectAiChatTurnStatus.Cancelled
				: ProjectAiChatTurnStatus.Failed;
		// Prefers the stored error payload and otherwise builds one from the ErrorCode column,
		// using the enum default when that column is null; it is computed even for deliverable
		// turns but written only for the others.
		var error = Unprotect<AiErrorModel>(row.ProtectedError) ?? new AiErrorModel
		{
			Code = row.ErrorCode.HasValue ? (AiErrorCode)row.ErrorCode.Value : default
		};
		// Answer and error are mutually exclusive: deliverable turns get answer, provider and
		// model, and the others get only error text. The model falls back from the effective id to
		// the requested id, then to an empty string.
		db.Execute(
			"UPDATE [AiProjectChatTurns]\r\n" +
			"SET [Status] = @Status, [ProtectedAnswer] = @Answer, [ProtectedError] = @Error,\r\n" +
			"    [ProviderCaption] = @Provider, [ModelCaption] = @Model, [CompletedUtc] = @CompletedUtc\r\n" +
			"WHERE [TurnId] = @TurnId AND [Status] = @Pending",
			new
			{
				TurnId = row.TurnId,
				Status = (int)status,
				Pending = (int)ProjectAiChatTurnStatus.Pending,
				Answer = SqlCeNTextParameter.Create(deliverable
					? chatProtector.Protect(ProjectAiChatExecutionText.Answer(result!))
					: null),
				Error = SqlCeNTextParameter.Create(deliverable ? null
					: chatProtector.Protect(ProjectAiChatExecutionText.Error(error))),
				Provider = deliverable ? result!.ProviderKind.DeclaredName() : null,
				Model = deliverable ? result!.EffectiveModelId ?? result.RequestedModelId ?? string.Empty : null,
				row.CompletedUtc
			},
			transaction);
		// Sets the chat's ModifiedUtc to the execution's completion time, which stays null when
		// that column is null.
		db.Execute("UPDATE [AiProjectChats] SET [ModifiedUtc] = @CompletedUtc WHERE [ChatId] = @ChatId",
			new { row.ChatId, row.CompletedUtc },
			transaction);
	}

	/// <summary>
	/// Stellt nach einem Neustart alle noch wartenden Verlaufsturns mit dem
	/// bereits persistierten AI-Zustand wiederher. Nicht mehr vorhandene
	/// Execution-Rows bleiben bewusst unberührt.
	/// </summary>
	public void SynchronizePending(IDbConnection db, IDbTransaction transaction)
	{
		// Collects the execution ids of all pending turns first and resolves each one separately;
		// a turn whose execution row is gone gets no row in Synchronize and stays pending.
		var executionIds = db.Query<Guid>(
				"SELECT [ExecutionId] FROM [AiProjectChatTurns] WHERE [Status] = @Pending",
				new { Pending = (int)ProjectAiChatTurnStatus.Pending },
				transaction)
			.ToArray();
		foreach (Guid executionId in executionIds)
		{
			Synchronize(db, transaction, executionId);
		}
	}

	/// <summary>
	/// Null or whitespace input gives null; otherwise the text is unprotected under the execution
	/// purpose and deserialized, and an unprotect failure propagates to the caller.
	/// </summary>
	private T? Unprotect<T>(string? value) where T : class
	{
		return string.IsNullOrWhiteSpace(value) ? null
			: AiContractJson.Deserialize<T>(executionProtector.Unprotect(value));
	}

	/// <summary>
	/// Dapper maps the query's columns onto these properties by name.
	/// </summary>
	private sealed class ProjectionRow
	{
		public Guid TurnId { get; set; }
		public Guid ChatId { get; set; }
		public int Status { get; set; }
		public int? ErrorCode { get; set; }
		public DateTime? CompletedUtc { get; set; }
		public string? ProtectedResult { get; set; }
		public string? ProtectedError { get; set; }
	}
}

/// <summary>
/// Turns execution results and errors into the text stored in a chat turn.
/// </summary>
internal static class ProjectAiChatExecutionText
{
	public static string Answer(AiExecutionResultModel result)
	{
		// Keeps only text parts with non-blank content, trims each one and joins them with
		// newlines; for example, the parts " Hi ", an image, "" and "There" give "Hi" and "There"
		// on two lines.
		string text = string.Join(Environment.NewLine, result.OutputParts
			.Where(part => part.Kind == AiOutputPartKind.Text && !string.IsNullOrWhiteSpace(part.Text))
			.Select(part => part.Text.Trim()));
		// When no text part survives, the localized no-answer message is stored instead of an
		// empty answer.
		return string.IsNullOrWhiteSpace(text)
			? ProjectAiChatLocalization.ExecutionNoAnswer
			: text;
	}

	public static string Error(AiErrorModel error)
	{
		// Rate limiting picks its message by IsRetryable, and any code not listed maps to the
		// unknown-error message.
		return error.Code switch
		{
			AiErrorCode.Disabled => ProjectAiChatLocalization.ErrorDisabled,
			AiErrorCode.ExternalEgressDisabled => ProjectAiChatLocalization.ErrorExternalEgressDisabled,
			AiErrorCode.ProfileNotAllowed => ProjectAiChatLocalization.ErrorProfileNotAllowed,
			AiErrorCode.RateLimited => error.IsRetryable
				? ProjectAiChatLocalization.ErrorRateLimitedRetryable
				: ProjectAiChatLocalization.ErrorRateLimited,
			AiErrorCode.ProviderUnavailable => ProjectAiChatLocalization.ErrorProviderUnavailable,
			AiErrorCode.ContentBlocked => ProjectAiChatLocalization.ErrorContentBlocked,
			AiErrorCode.Cancelled => ProjectAiChatLocalization.AnalysisCancelled,
			AiErrorCode.Unauthorized => ProjectAiChatLocalization.ErrorUnauthorized,
			_ => ProjectAiChatLocalization.ErrorUnknown
		};
	}
}
