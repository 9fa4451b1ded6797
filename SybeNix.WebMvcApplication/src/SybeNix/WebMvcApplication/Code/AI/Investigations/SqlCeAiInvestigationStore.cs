/*
 * Keeps AI investigation jobs in a SQL table through Dapper. Scope, status, step counts, version
 * and timestamps are plain columns, while the contract version, plan, steps and report are
 * serialized to JSON and encrypted with data protection. Every read passes through SafeJob, which
 * decrypts and checks a row in ToJob and drops rows it cannot read. Writes encrypt through
 * Protect, and TryUpdate only succeeds when the stored VersionId still matches. Every query except
 * Count is filtered by both project and user reference.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.Investigations;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Investigations;

public sealed class SqlCeAiInvestigationStore(
	IAiAdminDatabaseConnectionFactory connectionFactory,
	IDataProtectionProvider dataProtectionProvider,
	ILogger<SqlCeAiInvestigationStore>? logger = null)
		: IAiInvestigationStore
{
	/// <summary>
	/// Data protection keys payloads to this purpose string, so protecting and unprotecting with
	/// different strings fails; SafeJob would then omit every existing row.
	/// </summary>
	private readonly IDataProtector protector =
		dataProtectionProvider.CreateProtector("SybeNixManagement.AI.Investigations.v1");
	/// <summary>
	/// The same options serialize in Protect and deserialize in ToJob, so payload property names
	/// round-trip consistently.
	/// </summary>
	private readonly JsonSerializerOptions jsonOptions = new(JsonSerializerDefaults.Web);

	public IReadOnlyList<AiInvestigationJob> ListOwned(string projectReference, string userReference, int limit = 20)
	{
		ValidateScope(projectReference, userReference);
		using var connection = connectionFactory.CreateConnection();
		// The limit is clamped before querying: 0 becomes 1 and 500 becomes 100, and the
		// newest-modified jobs come first.
		var rows = connection.Query<AiInvestigationRow>(
			"""
			SELECT *
			FROM [AiInvestigationJobs]
			WHERE [ProjectReference] = @ProjectReference AND [UserReference] = @UserReference
			ORDER BY [ModifiedUtc] DESC LIMIT @Limit
			""", new { Limit = Math.Clamp(limit, 1, 100), ProjectReference = projectReference, UserReference = userReference }).ToArray();
		// Unreadable rows turn into null and are filtered out, so the list can hold fewer jobs
		// than the rows fetched.
		return rows.Select(SafeJob).Where(job => job != null).Cast<AiInvestigationJob>().ToArray();
	}

	public AiInvestigationJob? GetOwned(Guid jobId, string projectReference, string userReference)
	{
		ValidateScope(projectReference, userReference);
		// An empty id returns null without opening a connection.
		if (jobId == Guid.Empty)
			return null;
		using var connection = connectionFactory.CreateConnection();
		return SafeJob(connection.QuerySingleOrDefault<AiInvestigationRow>(
			"""
			SELECT * FROM [AiInvestigationJobs]
			WHERE [JobId] = @JobId
				AND [ProjectReference] = @ProjectReference
				AND [UserReference] = @UserReference
			""", new { JobId = jobId, ProjectReference = projectReference, UserReference = userReference }));
	}

	public AiInvestigationJob? GetByIdempotencyHash(string projectReference, string userReference, string idempotencyKeyHash)
	{
		ValidateScope(projectReference, userReference);
		ArgumentException.ThrowIfNullOrWhiteSpace(idempotencyKeyHash);
		using var connection = connectionFactory.CreateConnection();
		// Dapper's QuerySingleOrDefault throws if more than one row matches, so each key hash is
		// expected to occur at most once per project and user.
		return SafeJob(connection.QuerySingleOrDefault<AiInvestigationRow>(
			"""
			SELECT * FROM [AiInvestigationJobs]
			WHERE [ProjectReference] = @ProjectReference
				AND [UserReference] = @UserReference
				AND [IdempotencyKeyHash] = @IdempotencyKeyHash
			""", new
			{
				ProjectReference = projectReference,
				UserReference = userReference,
				IdempotencyKeyHash = idempotencyKeyHash
			}));
	}

	/// <summary>
	/// Counts every user's jobs in the project, including rows whose payload could not be
	/// decrypted.
	/// </summary>
	public int Count(string projectReference)
	{
		ArgumentException.ThrowIfNullOrWhiteSpace(projectReference);
		using var connection = connectionFactory.CreateConnection();
		return connection.ExecuteScalar<int>(
			"SELECT COUNT(*) FROM [AiInvestigationJobs] WHERE [ProjectReference] = @ProjectReference",
			new { ProjectReference = projectReference });
	}

	private AiInvestigationJob? SafeJob(AiInvestigationRow? row)
	{
		if (row == null)
			return null;
		try
		{
			return ToJob(row);
		}
		catch (Exception exception) when (
			exception is CryptographicException or JsonException or InvalidDataException or ArgumentException)
		{
			AiHandledExceptionLogger.Log(logger, exception, "An AI investigation job could not be read and was omitted.");
			return null;
		}
	}

	private static void ValidateScope(string projectReference, string userReference)
	{
		ArgumentException.ThrowIfNullOrWhiteSpace(projectReference);
		ArgumentException.ThrowIfNullOrWhiteSpace(userReference);
	}

	/// <summary>
	/// Only the payload fields are encrypted; job id, scope, key hash, status, version and
	/// timestamps come back from the row columns in ToJob.
	/// </summary>
	private string Protect(AiInvestigationJob job) =>
		protector.Protect(JsonSerializer.Serialize(new ProtectedJob(
			job.ContractVersion, job.Plan, job.Steps, job.Report), jsonOptions));

	private AiInvestigationJob ToJob(AiInvestigationRow row)
	{
		var payload = JsonSerializer.Deserialize<ProtectedJob>(protector.Unprotect(row.ProtectedPayload), jsonOptions)
			?? throw new InvalidDataException("The protected investigation payload is empty.");
		// Rejects a payload if its contract version differs, its plan id is empty, or any step id
		// is missing from the plan. A step "s3" against plan steps "s1" and "s2" throws, and
		// SafeJob omits the job.
		if (!string.Equals(payload.ContractVersion, "ai-investigation/v1", StringComparison.Ordinal)
			|| payload.Plan.PlanId == Guid.Empty
			|| payload.Steps.Any(step => payload.Plan.Steps.All(planStep => !string.Equals(
				planStep.StepId,
				step.StepId,
				StringComparison.Ordinal))))
		{
			throw new InvalidDataException("The protected investigation payload binding is invalid.");
		}
		// SpecifyKind labels the stored times as UTC without shifting them.
		return new AiInvestigationJob(
			row.JobId,
			payload.ContractVersion,
			row.ProjectReference,
			row.UserReference,
			row.IdempotencyKeyHash,
			(AiInvestigationStatus)row.Status,
			payload.Plan,
			payload.Steps,
			payload.Report,
			row.VersionId,
			DateTime.SpecifyKind(row.CreatedUtc, DateTimeKind.Utc),
			DateTime.SpecifyKind(row.ModifiedUtc, DateTimeKind.Utc));
	}

	public AiInvestigationJob Create(AiInvestigationJob job)
	{
		ArgumentNullException.ThrowIfNull(job);
		ValidateScope(job.ProjectReference, job.UserReference);
		using var connection = connectionFactory.CreateConnection();
		// CompletedStepCount counts job steps whose status is Completed, and TotalStepCount counts
		// selected plan steps. For example, four plan steps with three selected and two completed
		// store 2 and 3.
		connection.Execute(
			"""
			INSERT INTO [AiInvestigationJobs]
			(
				[JobId], [ProjectReference], [UserReference], [IdempotencyKeyHash],
				[Status], [CompletedStepCount], [TotalStepCount], [VersionId],
				[ProtectedPayload], [CreatedUtc], [ModifiedUtc]
			)
			VALUES
			(
				@JobId, @ProjectReference, @UserReference, @IdempotencyKeyHash,
				@Status, @CompletedStepCount, @TotalStepCount, @VersionId,
				@ProtectedPayload, @CreatedUtc, @ModifiedUtc
			)
			""",
			new
			{
				job.JobId,
				job.ProjectReference,
				job.UserReference,
				job.IdempotencyKeyHash,
				Status = (int)job.Status,
				CompletedStepCount = CompletedSteps(job),
				TotalStepCount = SelectedSteps(job),
				job.VersionId,
				ProtectedPayload = SqlCeNTextParameter.Create(Protect(job)),
				job.CreatedUtc,
				job.ModifiedUtc
			});
		// Returns the instance that was passed in, unchanged.
		return job;
	}

	public bool TryUpdate(AiInvestigationJob job, Guid expectedVersionId)
	{
		ArgumentNullException.ThrowIfNull(job);
		ValidateScope(job.ProjectReference, job.UserReference);
		using var connection = connectionFactory.CreateConnection();
		// The caller must put the new VersionId on the job and pass the old one as
		// expectedVersionId. The row is matched on id, scope and expected version. It returns
		// false when another writer has already changed the version or when the job is missing or
		// owned elsewhere. Scope, key hash and CreatedUtc are never rewritten.
		return connection.Execute(
			"""
			UPDATE [AiInvestigationJobs]
			SET [Status] = @Status,
				[CompletedStepCount] = @CompletedStepCount,
				[TotalStepCount] = @TotalStepCount,
				[VersionId] = @VersionId,
				[ProtectedPayload] = @ProtectedPayload,
				[ModifiedUtc] = @ModifiedUtc
			WHERE [JobId] = @JobId
				AND [ProjectReference] = @ProjectReference
				AND [UserReference] = @UserReference
				AND [VersionId] = @ExpectedVersionId
			""",
			new
			{
				Status = (int)job.Status,
				CompletedStepCount = CompletedSteps(job),
				TotalStepCount = SelectedSteps(job),
				job.VersionId,
				ProtectedPayload = SqlCeNTextParameter.Create(Protect(job)),
				job.ModifiedUtc,
				job.JobId,
				job.ProjectReference,
				job.UserReference,
				ExpectedVersionId = expectedVersionId
			}) == 1;
	}

	private static int CompletedSteps(AiInvestigationJob job) => job.Steps.Count(step =>
		step.Status == AiInvestigationStepStatus.Completed);

	private static int SelectedSteps(AiInvestigationJob job) => job.Plan.Steps.Count(step => step.IsSelected);

	/// <summary>
	/// This record is the exact JSON shape inside the encrypted payload, so renaming its properties
	/// changes how stored payloads deserialize.
	/// </summary>
	private sealed record ProtectedJob(
		string ContractVersion,
		AiInvestigationPlan Plan,
		IReadOnlyList<AiInvestigationJobStep> Steps,
		AiInvestigationReport? Report);
}
