/*
 * Runs AI investigations of a project through their whole life. PlanAsync turns a question into a
 * stored job that waits for approval, found again by a hashed idempotency key. StartAsync queues
 * the steps the user picked. Repeated AdvanceAsync calls each claim and run one step under a lease
 * and a total duration budget, until a report is built. CancelAsync stops the job. Every change
 * makes a copy of the immutable job with a new VersionId and writes it through store.TryUpdate
 * against the old VersionId, so a concurrent writer makes the write fail and the stored job is
 * read again.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.Capabilities;
using RuntimeWebMain.AI.Investigations;
using ProjectKnowledgeQueryPlan = RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeQueryPlan;
using ProjectKnowledgeResult = RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeResult;

namespace SybeNix.WebMvcApplication.Code.AI.Investigations;

public sealed class AiInvestigationExecutionService
{
	/// <summary>
	/// A Running step whose lease has not yet expired blocks other AdvanceAsync calls. Once the 120
	/// seconds pass, the next call treats the step as abandoned and claims it again.
	/// </summary>
	private static readonly TimeSpan StepLease = TimeSpan.FromSeconds(120);
	private readonly AiAccessEvaluator accessEvaluator;
	private readonly IProjectKnowledgeSemanticPlanner semanticPlanner;
	private readonly AiInvestigationPlanFactory planFactory;
	private readonly AiInvestigationPlanValidator planValidator;
	private readonly IAiInvestigationStore store;
	private readonly ProjectKnowledgeExecutionService knowledgeExecution;
	private readonly RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeEvidenceBuilder evidenceBuilder;
	private readonly AiInvestigationReportBuilder reportBuilder;
	private readonly TimeProvider timeProvider;
	private readonly ILogger<AiInvestigationExecutionService> logger;

	public AiInvestigationExecutionService(
		AiAccessEvaluator accessEvaluator,
		IProjectKnowledgeSemanticPlanner semanticPlanner,
		AiInvestigationPlanFactory planFactory,
		AiInvestigationPlanValidator planValidator,
		IAiInvestigationStore store,
		ProjectKnowledgeExecutionService knowledgeExecution,
		RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeEvidenceBuilder evidenceBuilder,
		AiInvestigationReportBuilder reportBuilder,
		TimeProvider timeProvider,
		ILogger<AiInvestigationExecutionService> logger)
	{
		this.accessEvaluator = accessEvaluator;
		this.semanticPlanner = semanticPlanner;
		this.planFactory = planFactory;
		this.planValidator = planValidator;
		this.store = store;
		this.knowledgeExecution = knowledgeExecution;
		this.evidenceBuilder = evidenceBuilder;
		this.reportBuilder = reportBuilder;
		this.timeProvider = timeProvider;
		this.logger = logger;
	}

	/// <summary>
	/// Returns null when access is denied or the job is not owned by this user. A job that is no
	/// longer PendingApproval comes back unchanged, so a repeated start does nothing. Throws
	/// ArgumentException when the selection is empty or names a step that is not in the plan.
	/// </summary>
	public async Task<AiInvestigationJob?> StartAsync(
		Guid jobId,
		IReadOnlyCollection<string> selectedStepIds,
		Project project,
		User user,
		AiCapabilitySurface surface,
		CancellationToken cancellationToken,
		bool bypassAiAccess = false)
	{
		if (!await this.HasAccessAsync(project, user, surface, bypassAiAccess, cancellationToken))
		{
			return null;
		}

		var job = this.GetOwned(jobId, project, user);
		if (job is null)
		{
			return null;
		}
		if (job.Status != AiInvestigationStatus.PendingApproval)
		{
			return job;
		}

		// Blank ids are dropped and duplicates collapse. Matching is ordinal, so "Step1" and
		// "step1" are different ids.
		var selected = selectedStepIds
			.Where(x => !string.IsNullOrWhiteSpace(x))
			.ToHashSet(StringComparer.Ordinal);
		// Example: the plan has steps "a" and "b", and the selection {"a", "c"} throws because "c"
		// matches no step.
		if (selected.Count == 0 || selected.Any(id => job.Plan.Steps.All(step => step.StepId != id)))
		{
			throw new ArgumentException(
				"At least one valid investigation step must be selected.",
				nameof(selectedStepIds));
		}

		var now = this.timeProvider.GetUtcNow().UtcDateTime;
		// Both the plan's IsSelected flags and the job step statuses are rewritten. AdvanceAsync
		// reads the statuses, while BuildCompletedJob and the Single lookup in AdvanceAsync read
		// IsSelected.
		var updated = job with
		{
			Status = AiInvestigationStatus.Queued,
			Plan = job.Plan with
			{
				Steps = job.Plan.Steps
					.Select(step => step with { IsSelected = selected.Contains(step.StepId) })
					.ToArray()
			},
			Steps = job.Steps
				.Select(step => step with
				{
					Status = selected.Contains(step.StepId)
						? AiInvestigationStepStatus.Queued
						: AiInvestigationStepStatus.Skipped
				})
				.ToArray(),
			VersionId = Guid.NewGuid(),
			ModifiedUtc = now
		};
		// Throws InvalidOperationException before anything is written if the changed plan fails
		// validation.
		this.EnsureValid(updated.Plan);
		// If another request changed the job after it was read, the write is rejected and the
		// stored job is returned instead.
		return this.store.TryUpdate(updated, job.VersionId)
			? updated
			: this.GetOwned(jobId, project, user);
	}

	/// <summary>
	/// Runs at most one step per call. The second result argument is true only on paths that began
	/// running the knowledge query. The third is true only when a live lease or a lost claim kept
	/// this call from running anything.
	/// </summary>
	public async Task<AiInvestigationAdvanceResult?> AdvanceAsync(
		Guid jobId,
		Project project,
		User user,
		AiCapabilitySurface surface,
		CancellationToken cancellationToken,
		bool bypassAiAccess = false)
	{
		if (!await this.HasAccessAsync(project, user, surface, bypassAiAccess, cancellationToken))
		{
			return null;
		}
		var job = this.GetOwned(jobId, project, user);
		if (job is null)
		{
			return null;
		}
		// Jobs that are pending, completed, failed or cancelled are returned untouched.
		if (job.Status != AiInvestigationStatus.Queued)
		{
			return new AiInvestigationAdvanceResult(job, false, false);
		}
		this.EnsureValid(job.Plan);
		var now = this.timeProvider.GetUtcNow().UtcDateTime;
		var runningStep = job.Steps.FirstOrDefault(step => step.Status == AiInvestigationStepStatus.Running);
		// A null runningStep makes this comparison false, and so does an expired lease. In both
		// cases execution continues below.
		if (runningStep?.LeaseExpiresUtc > now)
		{
			return new AiInvestigationAdvanceResult(job, false, true);
		}
		// A Running step whose lease expired is picked first, so it is claimed again. Otherwise
		// the first Queued step in job.Steps order is picked.
		var next = runningStep ?? job.Steps.FirstOrDefault(step => step.Status == AiInvestigationStepStatus.Queued);
		// Nothing is left to run, for example when every step is Completed or Skipped but no
		// report was stored, so the job is finished here.
		if (next is null)
		{
			return new AiInvestigationAdvanceResult(
				await this.CompleteAsync(job, project, user),
				false,
				false);
		}
		var claimed = this.Claim(job, next.StepId, now);
		// A failed write means another caller claimed a step first. That caller's job is returned
		// and nothing runs.
		if (!this.store.TryUpdate(claimed, job.VersionId))
		{
			return new AiInvestigationAdvanceResult(this.GetOwned(jobId, project, user) ?? job, false, true);
		}
		// Single throws unless exactly one selected plan step has this id, so the job steps and
		// plan steps must stay in agreement.
		var selectedStep = claimed.Plan.Steps.Single(step => step.StepId == next.StepId && step.IsSelected);
		// Example: a 300-second budget with finished steps of 100 s and 150 s leaves 50 s for this
		// step.
		var remaining = RemainingExecutionDuration(claimed);
		if (remaining <= TimeSpan.Zero)
		{
			// With no budget left, the claimed step is failed without being run, and FailStep also
			// marks the whole job Failed.
			var exhausted = FailStep(
				claimed,
				next.StepId,
				this.timeProvider.GetUtcNow().UtcDateTime,
				"duration-budget-exceeded");
			this.store.TryUpdate(exhausted, claimed.VersionId);
			return new AiInvestigationAdvanceResult(
				this.GetOwned(jobId, project, user) ?? exhausted,
				false,
				false);
		}
		using var executionCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
		// The linked source cancels either when the caller cancels or when the remaining budget
		// runs out. The catch filters below tell these two cases apart.
		executionCancellation.CancelAfter(remaining);
		try
		{
			// A plan with a single query gives a result with exactly one step, which
			// CompleteStep's Single call needs.
			var singleStepPlan = new ProjectKnowledgeQueryPlan(
				"project-knowledge-query/v2",
				new[] { selectedStep.Query });
			var result = this.knowledgeExecution.Execute(
				singleStepPlan,
				project,
				user,
				executionCancellation.Token);
			var completed = CompleteStep(
				claimed,
				next.StepId,
				result,
				this.timeProvider.GetUtcNow().UtcDateTime);
			// When this was the last step to run, the report is built and saved in the same write
			// as the step result.
			if (completed.Steps.All(step =>
				step.Status is AiInvestigationStepStatus.Completed
					or AiInvestigationStepStatus.Skipped))
			{
				completed = this.BuildCompletedJob(completed, project);
			}
			return this.store.TryUpdate(completed, claimed.VersionId)
				? new AiInvestigationAdvanceResult(completed, true, false)
				: new AiInvestigationAdvanceResult(
					this.GetOwned(jobId, project, user) ?? claimed,
					true,
					false);
		}
		catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
		{
			// The caller cancelled, so the step goes back to Queued for a later AdvanceAsync to
			// retry, and the cancellation is rethrown.
			this.ReleaseClaim(claimed, next.StepId);
			throw;
		}
		catch (OperationCanceledException exception)
		{
			// The caller's token was not cancelled, so this cancellation came from the budget
			// timeout in CancelAfter.
			this.logger.LogWarning(
				exception,
				"AI investigation step {StepId} exhausted the execution-duration budget.",
				next.StepId);
			var exhausted = FailStep(
				claimed,
				next.StepId,
				this.timeProvider.GetUtcNow().UtcDateTime,
				"duration-budget-exceeded");
			this.store.TryUpdate(exhausted, claimed.VersionId);
			return new AiInvestigationAdvanceResult(
				this.GetOwned(jobId, project, user) ?? exhausted,
				true,
				false);
		}
		catch (Exception exception)
		{
			// Any other exception fails the step with the default "step-failed" code and fails the
			// job too.
			this.logger.LogError(
				exception,
				"AI investigation step {StepId} failed.",
				next.StepId);
			var failed = FailStep(
				claimed,
				next.StepId,
				this.timeProvider.GetUtcNow().UtcDateTime);
			this.store.TryUpdate(failed, claimed.VersionId);
			return new AiInvestigationAdvanceResult(
				this.GetOwned(jobId, project, user) ?? failed,
				true,
				false);
		}
	}

	/// <summary>
	/// Jobs already Completed, Failed or Cancelled, and missing jobs, are returned as they are. A
	/// job still pending approval can be cancelled. Only Queued and Running steps become Cancelled,
	/// while Completed, Skipped and Failed steps keep their status.
	/// </summary>
	public async Task<AiInvestigationJob?> CancelAsync(
		Guid jobId,
		Project project,
		User user,
		AiCapabilitySurface surface,
		CancellationToken cancellationToken,
		bool bypassAiAccess = false)
	{
		if (!await this.HasAccessAsync(project, user, surface, bypassAiAccess, cancellationToken))
		{
			return null;
		}
		var job = this.GetOwned(jobId, project, user);
		if (job is null || job.Status is AiInvestigationStatus.Completed
			or AiInvestigationStatus.Failed or AiInvestigationStatus.Cancelled)
		{
			return job;
		}
		var now = this.timeProvider.GetUtcNow().UtcDateTime;
		var updated = job with
		{
			Status = AiInvestigationStatus.Cancelled,
			Steps = job.Steps.Select(step => (step.Status
				is AiInvestigationStepStatus.Queued
				or AiInvestigationStepStatus.Running)
				? step with { Status = AiInvestigationStepStatus.Cancelled, LeaseExpiresUtc = null, CompletedUtc = now }
				: step).ToArray(),
			VersionId = Guid.NewGuid(),
			ModifiedUtc = now
		};
		return this.store.TryUpdate(updated, job.VersionId)
			? updated
			: this.GetOwned(jobId, project, user);
	}

	/// <summary>
	/// Ownership is keyed by the project's unique id string and the user ID in invariant format,
	/// the same references PlanAsync stores on the job.
	/// </summary>
	public AiInvestigationJob? GetOwned(Guid jobId, Project project, User user) =>
		this.store.GetOwned(jobId, project.UniqueIDAsString,
			user.ID.ToString(CultureInfo.InvariantCulture));

	public IReadOnlyList<AiInvestigationJob> ListOwned(
		Project project,
		User user,
		int limit = 6) =>
		this.store.ListOwned(project.UniqueIDAsString,
			user.ID.ToString(CultureInfo.InvariantCulture), limit);

	/// <summary>
	/// Restarts the step's timing and clears any CompletedUtc or ErrorCode left from an earlier
	/// attempt, so a reclaimed step starts fresh. The job Status is not changed.
	/// </summary>
	private AiInvestigationJob Claim(AiInvestigationJob job, string stepId, DateTime now) => job with
	{
		Steps = job.Steps.Select(step => step.StepId == stepId ? step with
		{
			Status = AiInvestigationStepStatus.Running,
			StartedUtc = now,
			LeaseExpiresUtc = now.Add(StepLease),
			CompletedUtc = null,
			ErrorCode = null
		} : step).ToArray(),
		VersionId = Guid.NewGuid(),
		ModifiedUtc = now
	};

	/// <summary>
	/// result.Steps.Single() throws unless the query result holds exactly one step.
	/// </summary>
	private static AiInvestigationJob CompleteStep(
		AiInvestigationJob job,
		string stepId,
		ProjectKnowledgeResult result,
		DateTime now) => job with
	{
		Steps = job.Steps.Select(step => step.StepId == stepId ? step with
		{
			Status = AiInvestigationStepStatus.Completed,
			Result = result.Steps.Single(),
			Notes = result.Notes,
			LeaseExpiresUtc = null,
			CompletedUtc = now
		} : step).ToArray(),
		VersionId = Guid.NewGuid(),
		ModifiedUtc = now
	};

	/// <summary>
	/// Combines the queries of the selected plan steps with the results of the Completed steps, in
	/// job step order. Notes are merged and de-duplicated ordinally, and the first occurrence of
	/// each note keeps its place. Completed steps are assumed to carry a Result.
	/// </summary>
	private AiInvestigationJob BuildCompletedJob(AiInvestigationJob job, Project project)
	{
		var selectedPlan = new ProjectKnowledgeQueryPlan(
			"project-knowledge-query/v2",
			job.Plan.Steps
				.Where(step => step.IsSelected)
				.Select(step => step.Query)
				.ToArray());
		var steps = job.Steps
			.Where(step => step.Status == AiInvestigationStepStatus.Completed)
			.Select(step => step.Result!)
			.ToArray();
		var now = this.timeProvider.GetUtcNow().UtcDateTime;
		var aggregate = new ProjectKnowledgeResult(
			selectedPlan,
			now,
			steps,
			job.Steps
				.SelectMany(step => step.Notes ?? Array.Empty<string>())
				.Distinct(StringComparer.Ordinal)
				.ToArray());
		var evidenceSet = this.evidenceBuilder.Build(job.Plan.Question, project.UniqueIDAsString, aggregate);
		return job with
		{
			Status = AiInvestigationStatus.Completed,
			Report = this.reportBuilder.Build(aggregate, evidenceSet),
			VersionId = Guid.NewGuid(),
			ModifiedUtc = now
		};
	}

	/// <summary>
	/// Runs synchronously and wraps the job in a Task. The write result is ignored, and the stored
	/// job is preferred over the local copy.
	/// </summary>
	private Task<AiInvestigationJob> CompleteAsync(
		AiInvestigationJob job,
		Project project,
		User user)
	{
		var completed = this.BuildCompletedJob(job, project);
		this.store.TryUpdate(completed, job.VersionId);
		return Task.FromResult(this.GetOwned(job.JobId, project, user) ?? completed);
	}

	/// <summary>
	/// StartedUtc is left set, but CompletedUtc stays null after Claim, so
	/// RemainingExecutionDuration does not count the interrupted attempt.
	/// </summary>
	private void ReleaseClaim(AiInvestigationJob job, string stepId)
	{
		var now = this.timeProvider.GetUtcNow().UtcDateTime;
		var updated = job with
		{
			Steps = job.Steps.Select(step => step.StepId == stepId ? step with
			{
				Status = AiInvestigationStepStatus.Queued,
				LeaseExpiresUtc = null
			} : step).ToArray(),
			VersionId = Guid.NewGuid(),
			ModifiedUtc = now
		};
		this.store.TryUpdate(updated, job.VersionId);
	}

	/// <summary>
	/// Marks the whole job Failed as well as the step, so later AdvanceAsync calls stop at the
	/// Queued status check.
	/// </summary>
	private static AiInvestigationJob FailStep(
		AiInvestigationJob job,
		string stepId,
		DateTime now,
		string errorCode = "step-failed") => job with
	{
		Status = AiInvestigationStatus.Failed,
		Steps = job.Steps.Select(step => step.StepId == stepId ? step with
		{
			Status = AiInvestigationStepStatus.Failed,
			LeaseExpiresUtc = null,
			CompletedUtc = now,
			ErrorCode = errorCode
		} : step).ToArray(),
		VersionId = Guid.NewGuid(),
		ModifiedUtc = now
	};

	/// <summary>
	/// Counts only steps that have both timestamps and a positive duration, so Running, Queued and
	/// released steps add nothing. The result is negative when finished steps have overrun the
	/// budget.
	/// </summary>
	private static TimeSpan RemainingExecutionDuration(AiInvestigationJob job)
	{
		var completedDuration = job.Steps
			.Where(step => step.StartedUtc.HasValue
				&& step.CompletedUtc.HasValue)
			.Select(step => step.CompletedUtc!.Value - step.StartedUtc!.Value)
			.Where(duration => duration > TimeSpan.Zero)
			.Aggregate(TimeSpan.Zero, (total, duration) => total + duration);
		return TimeSpan.FromSeconds(job.Plan.Budget.MaximumDurationSeconds)
			- completedDuration;
	}

	private void EnsureValid(AiInvestigationPlan plan)
	{
		if (!this.planValidator.Validate(plan).IsValid)
		{
			throw new InvalidOperationException(
				"The stored AI investigation plan is invalid.");
		}
	}

	/// <summary>
	/// A bypass skips the evaluator completely. The Chat surface is checked as ProjectChat, and
	/// every other surface is checked as Investigation.
	/// </summary>
	private async Task<bool> HasAccessAsync(
		Project project,
		User user,
		AiCapabilitySurface surface,
		bool bypass,
		CancellationToken cancellationToken)
	{
		if (bypass)
		{
			return true;
		}
		var action = surface == AiCapabilitySurface.Chat
			? AiAccessAction.ProjectChat
			: AiAccessAction.Investigation;
		var decision = await this.accessEvaluator.EvaluateAsync(
				project,
				user,
				action,
				true,
				cancellationToken);
		return decision.IsAllowed;
	}

	/// <summary>
	/// Null or whitespace arguments throw. A question over 2000 characters or a key over 200
	/// characters returns Invalid instead of throwing.
	/// </summary>
	public async Task<AiInvestigationPlanningResult> PlanAsync(
		string question,
		string idempotencyKey,
		Project project,
		User user,
		AiCapabilitySurface surface,
		AiRequestContext context,
		CancellationToken cancellationToken,
		bool routeAlreadyAuthorized = false)
	{
		ArgumentException.ThrowIfNullOrWhiteSpace(question);
		ArgumentException.ThrowIfNullOrWhiteSpace(idempotencyKey);
		ArgumentNullException.ThrowIfNull(project);
		ArgumentNullException.ThrowIfNull(user);
		ArgumentNullException.ThrowIfNull(context);
		if (question.Length > 2000 || idempotencyKey.Length > 200)
		{
			return AiInvestigationPlanningResult.Invalid();
		}
		// The request context must name the same project (case-insensitive) and the same user
		// (ordinal). This check runs even when routeAlreadyAuthorized skips the access evaluator.
		if (!IsBoundContext(context, project, user)
			|| !await this.HasAccessAsync(
				project,
				user,
				surface,
				routeAlreadyAuthorized,
				cancellationToken))
		{
			return AiInvestigationPlanningResult.Unauthorized();
		}

		var projectReference = project.UniqueIDAsString;
		var userReference = user.ID.ToString(CultureInfo.InvariantCulture);
		var idempotencyHash = HashIdempotencyKey(
			projectReference,
			userReference,
			idempotencyKey);
		var existing = this.store.GetByIdempotencyHash(
			projectReference,
			userReference,
			idempotencyHash);
		if (existing is not null)
		{
			// The same key used again returns the stored job, flagged as a replay, only if its
			// question equals the trimmed new question. Any other question with that key gives
			// Conflict.
			return string.Equals(existing.Plan.Question, question.Trim(), StringComparison.Ordinal)
				? AiInvestigationPlanningResult.Available(existing, true)
				: AiInvestigationPlanningResult.Conflict();
		}

		var semantic = await this.semanticPlanner.CreatePlanAsync(
			question,
			Array.Empty<RuntimeWebMain.AI.ProjectChat.ProjectAiChatConversationContextTurn>(),
			context,
			cancellationToken);
		if (semantic.Status == ProjectKnowledgeSemanticPlanningStatus.Unavailable)
		{
			return AiInvestigationPlanningResult.Unavailable(semantic.Error);
		}
		if (semantic.Status == ProjectKnowledgeSemanticPlanningStatus.NotMapped
			|| semantic.Plan is null)
		{
			return AiInvestigationPlanningResult.NotMapped();
		}

		var now = this.timeProvider.GetUtcNow().UtcDateTime;
		AiInvestigationPlan plan;
		try
		{
			// A plan the factory rejects with ArgumentException is reported as NotMapped, not as
			// an error.
			plan = this.planFactory.Create(question, semantic.Plan, now);
		}
		catch (ArgumentException exception)
		{
			this.logger.LogInformation(
				exception,
				"The semantic AI investigation plan failed server-side validation.");
			return AiInvestigationPlanningResult.NotMapped();
		}
		// Every plan step starts as Queued. StartAsync later turns the unselected steps into
		// Skipped.
		var job = new AiInvestigationJob(
			Guid.NewGuid(),
			"ai-investigation/v1",
			projectReference,
			userReference,
			idempotencyHash,
			AiInvestigationStatus.PendingApproval,
			plan,
			plan.Steps.Select(step => new AiInvestigationJobStep(
				step.StepId,
				AiInvestigationStepStatus.Queued)).ToArray(),
			null,
			Guid.NewGuid(),
			now,
			now);
		try
		{
			// If creation throws and a job with the same hash now exists, a concurrent request
			// with this key won the race and its job is returned as a replay. Otherwise the
			// exception is rethrown.
			return AiInvestigationPlanningResult.Available(this.store.Create(job), false);
		}
		catch (Exception exception)
		{
			this.logger.LogInformation(exception, "Creating the AI investigation failed; checking for a concurrent idempotent request.");
			var concurrent = this.store.GetByIdempotencyHash(projectReference, userReference, idempotencyHash);
			if (concurrent is null)
			{
				throw;
			}
			return string.Equals(concurrent.Plan.Question, question.Trim(), StringComparison.Ordinal)
				? AiInvestigationPlanningResult.Available(concurrent, true)
				: AiInvestigationPlanningResult.Conflict();
		}
	}

	private static bool IsBoundContext(
		AiRequestContext context,
		Project project,
		User user) =>
		string.Equals(
			context.ProjectReference,
			project.UniqueIDAsString,
			StringComparison.OrdinalIgnoreCase)
			&& string.Equals(
				context.UserReference,
				user.ID.ToString(CultureInfo.InvariantCulture),
				StringComparison.Ordinal);

	/// <summary>
	/// Joins the three parts with NUL separators, so ("ab", "c") and ("a", "bc") give different
	/// hashes. The stack buffer is sized for the three parts plus the two separators. The SHA-256
	/// of the UTF-8 bytes is returned as 64 uppercase hex characters, and the job records only this
	/// hash.
	/// </summary>
	private static string HashIdempotencyKey(
		string projectReference,
		string userReference,
		string key)
	{
		var bytes = Encoding.UTF8.GetBytes(
			string.Create(
				null,
				stackalloc char[projectReference.Length + userReference.Length + key.Length + 2],
				$"{projectReference}\0{userReference}\0{key}"));
		return Convert.ToHexString(SHA256.HashData(bytes));
	}
}
