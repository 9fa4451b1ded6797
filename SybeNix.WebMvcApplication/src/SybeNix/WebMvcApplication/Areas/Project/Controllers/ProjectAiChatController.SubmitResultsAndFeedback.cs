/*
 * Serves the project AI chat endpoints: submitting a question, polling and reading its execution,
 * cancelling it, exporting a result to Excel, and reading or saving feedback on turns. Submit
 * checks the request, hands it to the orchestrator and returns 202 with an execution id; the
 * client then polls Status and Result, which read the orchestrator snapshot and record the turn's
 * outcome in the history store. Each action first resolves the project and user through
 * GetProjectAndUser, then checks AI availability for its access action, and only then calls a
 * service. Known exceptions become HTTP statuses, and gateway errors go through MapGatewayError.
 * The context helpers send entity references through the shared context resolver.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.Execution;
using SybeNix.WebMvcApplication.Code.AI.Context;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Feedback;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Localization;
using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed partial class ProjectAiChatController : ProjectMvcBaseController
{
	/// <summary>
	/// Pairs each entity with the id at the same index and resolves the pairs as a "web-selection"
	/// envelope. It returns either a snapshot or an error message, never both. For example,
	/// entities ["a","b"] with ids ["1"] yield no snapshot and the ContextUnavailable text.
	/// </summary>
	private ProjectAiChatController.InitialProjectAiContext ResolveInitialContext(IReadOnlyList<string> entities,
		IReadOnlyList<string> ids, Project project, User user, CancellationToken cancellationToken)
	{
		IReadOnlyList<string> normalizedEntities = entities ?? [];
		IReadOnlyList<string> normalizedIds = ids ?? [];
		// Null lists count as empty, so a request with no selection skips the resolver and gets no
		// snapshot and no error.
		if (normalizedEntities.Count == 0 && normalizedIds.Count == 0)
		{
			return new InitialProjectAiContext(null, null);
		}
		try
		{
			// This is thrown inside the try, so the catch below turns it into the returned message
			// instead of letting it escape the action.
			if (normalizedEntities.Count != normalizedIds.Count)
			{
				throw new ArgumentException(ProjectAiChatLocalization.ContextUnavailable);
			}
			// The indexed Select relies on the count check above; with equal counts,
			// normalizedIds[index] is always in range.
			ProjectAiContextEnvelope envelope = new ProjectAiContextEnvelope("project-ai-context/v1", (normalizedEntities.Select(
				((string entity, int index) =>
			{
				return new ProjectAiContextReference(entity, normalizedIds[index], "web-selection");
			}))).ToArray());
			ProjectAiContextResolution resolution =
				this._contextResolver.Resolve(envelope, project, user, cancellationToken);
			return new InitialProjectAiContext(resolution.Snapshot, null);
		}
		catch (ArgumentException exception)
		{
			// Only ArgumentException is turned into a message; any other exception from the
			// resolver propagates to the caller.
			AiControllerExceptionDiagnostics.LogHandledAiException(this._logger, exception, nameof(ProjectAiChatController),
				nameof(ResolveInitialContext));
			return new InitialProjectAiContext(null, exception.Message);
		}
	}

	/// <summary>
	/// Keeps only the turns whose stored context still resolves for this project and user. The
	/// with-expression returns a new conversation holding the filtered turns and leaves the
	/// argument unmodified.
	/// </summary>
	private ProjectAiChatConversation ReauthorizeConversationContext(ProjectAiChatConversation conversation,
		Project project, User user, CancellationToken cancellationToken)
	{
		ProjectAiChatTurn[] turns = conversation.Turns.Where(((turn) =>
		{
			return this.IsStoredContextAuthorized(turn.Evidence.Context, project, user, cancellationToken);
		})).ToArray();
		return conversation with { Turns = turns };
	}

	/// <summary>
	/// Re-checks a stored snapshot by resolving it again. The resolver result is discarded, and
	/// only a thrown ArgumentException marks the context as unauthorized.
	/// </summary>
	private bool IsStoredContextAuthorized(ProjectAiContextSnapshot snapshot, Project project, User user,
		CancellationToken cancellationToken)
	{
		// A turn with no snapshot or no references has nothing to re-check, so it is kept.
		if (snapshot == null || snapshot.References.Count == 0)
		{
			return true;
		}
		try
		{
			// The envelope keeps the snapshot's own version string but tags each reference
			// "stored-chat" rather than "web-selection".
			this._contextResolver.Resolve((new ProjectAiContextEnvelope(snapshot.Version, (snapshot.References).Select(((reference) =>
			{
				return new ProjectAiContextReference(reference.Entity, reference.Id, "stored-chat");
			})).ToArray())), project, user, cancellationToken);
			return true;
		}
		catch (ArgumentException exception)
		{
			AiControllerExceptionDiagnostics.LogHandledAiException(this._logger, exception, nameof(ProjectAiChatController),
				nameof(IsStoredContextAuthorized));
			return false;
		}
	}

	/// <summary>
	/// Starts an asynchronous chat turn and answers 202 without waiting for the model; the result
	/// is collected later through Status and Result.
	/// </summary>
	[HttpPost("submit")]
	[ValidateAntiForgeryToken]
	[Produces("application/json")]
	public async Task<IActionResult> Submit([FromBody]ProjectAiChatSubmitRequest request,
		CancellationToken cancellationToken)
	{
		if (request == null || string.IsNullOrWhiteSpace(request.Message))
		{
			return this.BadRequest(new
				{ message = ProjectAiChatLocalization.QuestionRequired }
				);
		}
		// ParentTurnId and OriginKind must both be set or both be absent, and a SuggestedActionId
		// is only allowed on a follow-up that has a parent. For example, a ParentTurnId with no
		// OriginKind, or a SuggestedActionId with no ParentTurnId, gets 400.
		if (request.ParentTurnId.HasValue != request.OriginKind.HasValue ||
		    !request.ParentTurnId.HasValue && !string.IsNullOrWhiteSpace(request.SuggestedActionId))
		{
			return this.BadRequest(new
				{ message = ProjectAiChatLocalization.TurnOriginUnavailable }
				);
		}
		(Project project, User user, IActionResult invalidScope) = GetProjectAndUser();
		if (invalidScope != null)
		{
			return invalidScope;
		}
		AiFoundationCapabilitiesModel? capabilities = await this._availabilityService.GetAvailableCapabilitiesAsync(
			this.HttpContext, project, user,
			SybeNix.WebMvcApplication.Code.AI.Access.AiAccessAction.Chat, true,
			cancellationToken);
		// A null capability set means chat is not available for this project and user, and the
		// endpoint answers 404.
		if (capabilities == null)
		{
			return this.NotFound();
		}
		try
		{
			// Math.Max keeps the output token budget at least 1, so a configured 0 or a negative
			// value is sent as 1. The context token limit stays null when provider capabilities
			// are missing.
			ProjectAiChatSubmission submission = await this._orchestrator.SubmitAsync(request.ChatId, request.Message,
				request.Context, request.CreateTurnOrigin(), project, user, this.HttpContext,
				Math.Max(1, capabilities.MaximumOutputTokens), capabilities.ProviderCapabilities?.MaximumContextTokens,
				cancellationToken);
			return this.Accepted(new ProjectAiChatSubmitResponse(submission.Receipt.ExecutionId,
				submission.Receipt.Status, submission.Receipt.CreatedUtc, submission.Chat, submission.Turn));
		}
		catch (ArgumentException exception)
		{
			AiControllerExceptionDiagnostics.LogHandledAiException(this._logger, exception, nameof(ProjectAiChatController),
				nameof(Submit));
			// ArgumentException becomes 400 and InvalidOperationException becomes 409, both
			// carrying the exception message.
			return this.BadRequest(new
				{ message = exception.Message }
				);
		}
		catch (InvalidOperationException exception)
		{
			AiControllerExceptionDiagnostics.LogHandledAiException(this._logger, exception, nameof(ProjectAiChatController),
				nameof(Submit));
			return this.Conflict(new
				{ message = exception.Message }
				);
		}
		catch (AiGatewayException exception)
		{
			AiControllerExceptionDiagnostics.LogHandledAiException(this._logger, exception, nameof(ProjectAiChatController),
				nameof(Submit));
			return MapGatewayError(exception.Error);
		}
	}

	/// <summary>
	/// Returns either a non-null ErrorResult or a non-null project and user. Callers must test
	/// ErrorResult first, because the null! fields are really null in the error cases.
	/// </summary>
	private (Project Project, User User, IActionResult ErrorResult) GetProjectAndUser()
	{
		Project? project = this.GetCurrentProject();
		if (project == null)
		{
			return (null!, null!, this.ProjectNotFound(null));
		}
		User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());
		if (user != null)
		{
			return (project, user, null!);
		}
		return (project, null!, this.UserNotFound(null));
	}

	/// <summary>
	/// Builds the route with Guid.Empty as the id and then swaps that GUID's text for the
	/// "__executionId__" token, so client code can substitute real ids. If no route matches, the
	/// template is an empty string.
	/// </summary>
	private string CreateExecutionUrlTemplate(string action)
	{
		string placeholder = Guid.Empty.ToString();
		string url = this.Url.Action(action, new { id = Guid.Empty }) ?? string.Empty;
		return url.Replace(placeholder, "__executionId__", StringComparison.OrdinalIgnoreCase);
	}

	private string CreateChatUrlTemplate(string action)
	{
		string placeholder = Guid.Empty.ToString();
		string url = this.Url.Action(action, new { chatId = Guid.Empty }) ?? string.Empty;
		return url.Replace(placeholder, "__chatId__", StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Two distinct placeholder GUIDs are used so that each Replace hits only its own segment; with
	/// one shared value both segments would become the same token. resultId is a string route
	/// value, so its token is passed in directly.
	/// </summary>
	private string CreateExcelUrlTemplate()
	{
		Guid chatPlaceholder = new Guid("00000000-0000-0000-0000-000000000001");
		Guid turnPlaceholder = new Guid("00000000-0000-0000-0000-000000000002");
		string url = this.Url.Action("Excel", new { chatId = chatPlaceholder, turnId = turnPlaceholder, resultId = "__resultId__" }) ?? string.Empty;
		return url.Replace(chatPlaceholder.ToString(), "__chatId__", StringComparison.OrdinalIgnoreCase)
			.Replace(turnPlaceholder.ToString(), "__turnId__", StringComparison.OrdinalIgnoreCase);
	}

	private IActionResult MapGatewayError(AiErrorModel error)
	{
		// A null RetryAfterSeconds compares false with 0, so the Retry-After header is sent only
		// for a positive value.
		if (error.RetryAfterSeconds > 0)
		{
			this.Response.Headers["Retry-After"] =
				error.RetryAfterSeconds.Value.ToString(CultureInfo.InvariantCulture);
		}
		// Error codes map to HTTP statuses. For example, RateLimited with RetryAfterSeconds 30
		// gives 429 and "Retry-After: 30". Validation gives 404, and any code not listed,
		// including Unknown, falls through to 409.
		int statusCode = error.Code switch
		{
			(AiErrorCode.InputRejected) => ((int)HttpStatusCode.BadRequest),
			(AiErrorCode.Validation) => ((int)HttpStatusCode.NotFound),
			(AiErrorCode.ProviderConfigurationError or AiErrorCode.ProviderPermission) => ((int)HttpStatusCode.Forbidden),
			(AiErrorCode.RateLimited) => ((int)HttpStatusCode.TooManyRequests),
			(AiErrorCode.ProviderConnection or AiErrorCode.Unavailable) => ((int)HttpStatusCode.ServiceUnavailable),
			(AiErrorCode.BusinessRule) => ((int)HttpStatusCode.UnprocessableEntity),
			_ => ((int)HttpStatusCode.Conflict),
		};
		// The body carries the text from ProjectAiChatExecutionText.Error rather than
		// error.Message, together with the code name and the retry hints.
		return this.StatusCode(statusCode, new
			{ message = CreateSafeErrorMessage(error), code = error.Code.ToString(), retryable = error.IsRetryable, retryAfterSeconds = error.RetryAfterSeconds }
			);
	}

	private static string CreateSafeErrorMessage(AiErrorModel error)
	{
		return ProjectAiChatExecutionText.Error(error);
	}

	/// <summary>
	/// Joins the provider caption and the data-zone caption with " · ", skipping whichever is
	/// missing or blank. With only a provider the result is just its caption, and with neither it
	/// is an empty string.
	/// </summary>
	private static string CreateProviderCaption(AiProviderKind? providerKind, AiDataZone? dataZone)
	{
		return string.Join(" · ", (new[]
		{
			providerKind.HasValue ? ProjectAiChatLocalization.ProviderCaption(providerKind.Value) : null, dataZone.HasValue ? ProjectAiChatLocalization.DataZoneCaption(dataZone.Value) : null
		}).Where((value =>
		{
			return !string.IsNullOrWhiteSpace(value);
		})));
	}

	[HttpGet("{chatId:guid}/turn/{turnId:guid}/result/{resultId}/excel")]
	public async Task<IActionResult> Excel(Guid chatId, Guid turnId, string resultId, CancellationToken cancellationToken)
	{
		(Project project, User user, IActionResult invalidScope) = GetProjectAndUser();
		if (invalidScope != null)
		{
			return invalidScope;
		}
		// Export needs the Export access action, while chat and feedback use Chat and execution
		// polling uses Execution.
		bool available = await this.IsAiAvailableAsync((project, user, invalidScope), AiAccessAction.Export, cancellationToken);
		if (!available)
		{
			return this.NotFound();
		}
		try
		{
			ProjectAiChatExcelFile? file = await this._excelExportService.CreateAsync(chatId, turnId, resultId, project, user, cancellationToken);
			// A missing file is logged and reported as 404, the same status used when access is
			// denied.
			if (file == null)
			{
				this._logger.LogWarning("AI chat Excel export was not available for chat {ChatId}, turn {TurnId}, result {ResultId}.", chatId, turnId, resultId);
				return this.NotFound();
			}
			// These headers keep the exported workbook out of caches and stop browsers from
			// sniffing its content type.
			this.Response.Headers.CacheControl = "private, no-store, max-age=0";
			this.Response.Headers.Pragma = "no-cache";
			this.Response.Headers.XContentTypeOptions = "nosniff";
			return this.File(file.Content, ExcelContentType, file.FileName);
		}
		catch (Exception exception) when (exception is InvalidOperationException or ProjectKnowledgeQueryException)
		{
			this._logger.LogWarning(exception, "AI chat Excel export failed for chat {ChatId}, turn {TurnId}, result {ResultId}.", chatId, turnId, resultId);
			return this.NotFound();
		}
	}

	[HttpGet("executions/{id:guid}/status")]
	[Produces("application/json")]
	public async Task<IActionResult> Status(Guid id, CancellationToken cancellationToken)
	{
		(Project project, User user, IActionResult invalidScope) = GetProjectAndUser();
		if (invalidScope != null)
		{
			return invalidScope;
		}
		bool available = await this.IsAiAvailableAsync((project, user, invalidScope), AiAccessAction.Execution, cancellationToken);
		if (!available)
		{
			return this.NotFound();
		}
		try
		{
			AiExecutionSnapshotModel snapshot =
				await this._orchestrator.GetAsync(id, project, user, this.HttpContext, cancellationToken);
			// Any status other than Queued, Running or Succeeded counts as a terminal failure and
			// is passed to PersistTerminalFailureAsync on every poll that sees it.
			if (snapshot.Status is not (AiExecutionStatus.Queued or AiExecutionStatus.Running or AiExecutionStatus.Succeeded))
			{
				await this.PersistTerminalFailureAsync(id, project, user, snapshot.Status, snapshot.Error,
					cancellationToken);
			}
			// The last argument is true only while the execution is Queued or Running.
			return this.Ok(new ProjectAiChatStatusResponse(snapshot.ExecutionId, snapshot.Status,
				snapshot.Error == null ? null : CreateSafeErrorMessage(snapshot.Error),
				snapshot.Status is (AiExecutionStatus.Queued or AiExecutionStatus.Running)));
		}
		catch (AiGatewayException exception)
		{
			AiControllerExceptionDiagnostics.LogHandledAiException(this._logger, exception, nameof(ProjectAiChatController),
				nameof(Status));
			return MapGatewayError(exception.Error);
		}
	}

	[HttpGet("executions/{id:guid}/result")]
	[Produces("application/json")]
	public async Task<IActionResult> Result(Guid id, CancellationToken cancellationToken)
	{
		(Project project, User user, IActionResult invalidScope) = GetProjectAndUser();
		if (invalidScope != null)
		{
			return invalidScope;
		}
		bool available = await this.IsAiAvailableAsync((project, user, invalidScope), AiAccessAction.Execution, cancellationToken);
		if (!available)
		{
			return this.NotFound();
		}
		try
		{
			AiExecutionSnapshotModel snapshot =
				await this._orchestrator.GetAsync(id, project, user, this.HttpContext, cancellationToken);
			// A Result call made too early answers 202 with the status body instead of an answer.
			if (snapshot.Status is (AiExecutionStatus.Queued or AiExecutionStatus.Running))
			{
				return this.Accepted(new ProjectAiChatStatusResponse(snapshot.ExecutionId, snapshot.Status, null, true)
				);
			}
			if (snapshot.Status != AiExecutionStatus.Succeeded || snapshot.Result == null)
			{
				await this.PersistTerminalFailureAsync(id, project, user, snapshot.Status, snapshot.Error,
					cancellationToken);
				// A finished execution with no error attached gets a synthesized Unknown error,
				// which MapGatewayError turns into 409.
				return MapGatewayError(snapshot.Error ?? new AiErrorModel
				{
					Code = AiErrorCode.Unknown, Message = ProjectAiChatLocalization.ExecutionNoResult
				});
			}
			string answer = ProjectAiChatExecutionText.Answer(snapshot.Result);
			// The answer is written to the history store before the response is sent. The model id
			// falls back from the effective id to the requested id and then to an empty string,
			// and the completion time falls back to the current UTC time.
			await this._historyStore.CompleteTurnAsync(id, project.UniqueIDAsString,
				user.ID.ToString(CultureInfo.InvariantCulture), answer, snapshot.Result.ProviderKind.DeclaredName(),
				snapshot.Result.EffectiveModelId ?? snapshot.Result.RequestedModelId ?? string.Empty,
				snapshot.CompletedUtc ?? DateTime.UtcNow, cancellationToken);
			return this.Ok(new ProjectAiChatResultResponse(snapshot.ExecutionId, snapshot.Status, answer,
				snapshot.Result.ProviderKind.DeclaredName(), snapshot.Result.EffectiveModelId ?? snapshot.Result.RequestedModelId ?? string.Empty)
				);
		}
		catch (AiGatewayException exception)
		{
			AiControllerExceptionDiagnostics.LogHandledAiException(this._logger, exception, nameof(ProjectAiChatController),
				nameof(Result));
			return MapGatewayError(exception.Error);
		}
	}

	[HttpPost("executions/{id:guid}/cancel")]
	[ValidateAntiForgeryToken]
	[Produces("application/json")]
	public async Task<IActionResult> Cancel(Guid id, CancellationToken cancellationToken)
	{
		(Project project, User user, IActionResult invalidScope) = GetProjectAndUser();
		if (invalidScope != null)
		{
			return invalidScope;
		}
		bool available = await this.IsAiAvailableAsync((project, user, invalidScope), AiAccessAction.Execution, cancellationToken);
		if (!available)
		{
			return this.NotFound();
		}
		try
		{
			// The orchestrator is cancelled first; if it throws a gateway exception, the turn in
			// history is left unchanged.
			await this._orchestrator.CancelAsync(id, project, user, this.HttpContext, cancellationToken);
			await this._historyStore.FailTurnAsync(id, project.UniqueIDAsString, user.ID.ToString(CultureInfo.InvariantCulture), ProjectAiChatTurnStatus.Cancelled, ProjectAiChatLocalization.AnalysisCancelled, DateTime.UtcNow, cancellationToken);
			return this.Accepted(new
				{ accepted = true }
			);
		}
		catch (AiGatewayException exception)
		{
			AiControllerExceptionDiagnostics.LogHandledAiException(this._logger, exception, nameof(ProjectAiChatController),
				nameof(Cancel));
			return MapGatewayError(exception.Error);
		}
	}

	[HttpGet("chats/{chatId:guid}/feedback")]
	[Produces("application/json")]
	public async Task<IActionResult> ListChatFeedback(Guid chatId, CancellationToken cancellationToken)
	{
		(Project project, User user, IActionResult invalidScope) = GetProjectAndUser();
		if (invalidScope != null)
		{
			return invalidScope;
		}
		bool available = await this.IsAiAvailableAsync((project, user, invalidScope), AiAccessAction.Chat, cancellationToken);
		if (!available)
		{
			return this.NotFound();
		}
		try
		{
			IReadOnlyList<AiFeedbackPublicState> states = await this._feedbackService.ListChatAsync(chatId, project, user, cancellationToken);
			return this.Ok(states);
		}
		catch (KeyNotFoundException exception)
		{
			// A KeyNotFoundException from the feedback service is reported as 404.
			AiControllerExceptionDiagnostics.LogHandledAiException(this._logger, exception, nameof(ProjectAiChatController), nameof(ListChatFeedback));
			return this.NotFound();
		}
	}

	[HttpPost("chats/{chatId:guid}/turns/{turnId:guid}/feedback")]
	[ValidateAntiForgeryToken]
	[Produces("application/json")]
	public async Task<IActionResult> SaveChatFeedback(Guid chatId, Guid turnId, [FromBody]ProjectAiFeedbackEditRequest request, CancellationToken cancellationToken)
	{
		// A missing body is rejected before the project or user is looked up.
		if (request == null)
		{
			return this.BadRequest(new
				{ message = AiFeedbackLocalization.Invalid }
				);
		}
		(Project project, User user, IActionResult invalidScope) = GetProjectAndUser();
		if (invalidScope != null)
		{
			return invalidScope;
		}
		bool available = await this.IsAiAvailableAsync((project, user, invalidScope), AiAccessAction.Chat, cancellationToken);
		if (!available)
		{
			return this.NotFound();
		}
		try
		{
			AiFeedbackPublicState state = await this._feedbackService.SaveChatAsync(chatId, turnId, project, user, request.Sentiment, request.Reason, cancellationToken);
			return this.Ok(state);
		}
		catch (ArgumentException exception)
		{
			AiControllerExceptionDiagnostics.LogHandledAiException(this._logger, exception, nameof(ProjectAiChatController), nameof(SaveChatFeedback));
			// Unlike Submit, an invalid sentiment or reason answers with the fixed
			// AiFeedbackLocalization.Invalid text rather than the exception message.
			return this.BadRequest(new
				{ message = AiFeedbackLocalization.Invalid }
				);
		}
		catch (KeyNotFoundException exception)
		{
			AiControllerExceptionDiagnostics.LogHandledAiException(this._logger, exception, nameof(ProjectAiChatController), nameof(SaveChatFeedback));
			return this.NotFound();
		}
	}
}
