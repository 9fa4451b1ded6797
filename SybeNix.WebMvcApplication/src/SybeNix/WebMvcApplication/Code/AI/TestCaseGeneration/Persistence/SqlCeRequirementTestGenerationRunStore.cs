/*
 * Stores each test-generation run binding as a row keyed by its execution id. The project, user,
 * requirement id and creation time sit in clear columns, and the whole binding is kept as JSON
 * encrypted by a data protector. SaveAsync validates the binding and inserts it once, accepting a
 * repeat of the same execution id only when scope and decrypted JSON match exactly. GetAsync and
 * GetLatestAsync search only within the given project and user, then decrypt, re-validate and
 * cross-check the payload against the clear columns, giving null for rows that fail. All database
 * work is synchronous: the returned tasks are already completed, and cancellation is checked only
 * on entry.
 */
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Text.Json;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Persistence;

public sealed class SqlCeRequirementTestGenerationRunStore(
	IAiAdminDatabaseConnectionFactory connectionFactory,
	IDataProtectionProvider dataProtectionProvider,
	ILogger<SqlCeRequirementTestGenerationRunStore>? logger = null) : IRequirementTestGenerationRunStore
{
	/// <summary>
	/// Web defaults give camelCase property names. SaveAsync compares stored and fresh JSON as
	/// text, so changing these options makes re-saving an already stored execution id throw.
	/// </summary>
	private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
	private readonly IAiAdminDatabaseConnectionFactory connectionFactory = connectionFactory;
	private readonly ILogger<SqlCeRequirementTestGenerationRunStore> logger = logger ?? NullLogger<SqlCeRequirementTestGenerationRunStore>.Instance;
	/// <summary>
	/// Only a protector with this same purpose string can decrypt stored payloads. Changing the
	/// string makes every existing row fail in TryUnprotect and be omitted.
	/// </summary>
	private readonly IDataProtector protector = dataProtectionProvider.CreateProtector("SybeNixManagement.AI.RequirementTestGenerationRuns.v1");

	public Task SaveAsync(RequirementTestGenerationRunBinding binding, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		Validate(binding);
		var payload = JsonSerializer.Serialize(binding, JsonOptions);
		using var connection = connectionFactory.CreateConnection();
		// Looks up by execution id alone, across all projects and users, so an id already used in
		// another scope is caught and rejected below.
		var existing = connection.QuerySingleOrDefault<RequirementTestGenerationRunRow>(
			"SELECT * FROM [AiRequirementTestGenerationRuns] WHERE [ExecutionId] = @ExecutionId",
			new { binding.ExecutionId });
		if (existing is not null)
		{
			// The clear columns are compared first, and the && short-circuits, so the stored
			// payload is decrypted only when the scope already agrees.
			var sameScope = string.Equals(existing.ProjectReference, binding.ProjectReference, StringComparison.Ordinal) &&
				string.Equals(existing.UserReference, binding.UserReference, StringComparison.Ordinal) &&
				existing.RequirementId == binding.RequirementId &&
				existing.CreatedUtc == binding.CreatedUtc;
			var samePayload = sameScope &&
				string.Equals(protector.Unprotect(existing.ProtectedBinding), payload, StringComparison.Ordinal);
			// A different scope or any textual difference in the JSON throws. An identical repeat
			// returns without writing, which makes the save idempotent.
			if (!samePayload)
				throw new InvalidOperationException("Die KI-Ausführung ist bereits an eine andere Testfallgenerierung gebunden.");
			return Task.CompletedTask;
		}
		// The clear columns duplicate binding fields so that reads can filter without decrypting.
		// The JSON itself is written only in protected form.
		connection.Execute("""
INSERT INTO [AiRequirementTestGenerationRuns]
(
	[ExecutionId], [ProjectReference], [UserReference], [RequirementId], [ProtectedBinding], [CreatedUtc]
)
VALUES
(
	@ExecutionId, @ProjectReference, @UserReference, @RequirementId, @ProtectedBinding, @CreatedUtc
)
""", new
		{
			binding.ExecutionId,
			binding.ProjectReference,
			binding.UserReference,
			binding.RequirementId,
			ProtectedBinding = protector.Protect(payload),
			binding.CreatedUtc,
		});
		return Task.CompletedTask;
	}

	public Task<RequirementTestGenerationRunBinding?> GetAsync(Guid executionId, string projectReference, string userReference,
		CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		// Scope is validated before the empty-id shortcut, so a blank project or user throws even
		// when the id is Guid.Empty.
		ValidateScope(projectReference, userReference);
		if (executionId == Guid.Empty)
			return Task.FromResult<RequirementTestGenerationRunBinding?>(null);
		using var connection = connectionFactory.CreateConnection();
		// Filtering on project and user means that another user's row with the same execution id
		// gives null rather than its payload.
		var row = connection.QuerySingleOrDefault<RequirementTestGenerationRunRow>("""
SELECT * FROM [AiRequirementTestGenerationRuns]
WHERE [ExecutionId] = @ExecutionId
  AND [ProjectReference] = @ProjectReference
  AND [UserReference] = @UserReference
""", new { ExecutionId = executionId, ProjectReference = projectReference, UserReference = userReference });
		return Task.FromResult(row is null ? null : TryUnprotect(row));
	}

	public Task<RequirementTestGenerationRunBinding?> GetLatestAsync(int requirementId, string projectReference,
		string userReference, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		ValidateScope(projectReference, userReference);
		if (requirementId <= 0)
			return Task.FromResult<RequirementTestGenerationRunBinding?>(null);
		using var connection = connectionFactory.CreateConnection();
		// Only the newest row by CreatedUtc is fetched. If that row cannot be read, the result is
		// null, with no fallback to an older run.
		var row = connection.QueryFirstOrDefault<RequirementTestGenerationRunRow>("""
SELECT * FROM [AiRequirementTestGenerationRuns]
WHERE [RequirementId] = @RequirementId
  AND [ProjectReference] = @ProjectReference
  AND [UserReference] = @UserReference
ORDER BY [CreatedUtc] DESC LIMIT 1
""", new { RequirementId = requirementId, ProjectReference = projectReference, UserReference = userReference });
		return Task.FromResult(row is null ? null : TryUnprotect(row));
	}

	private RequirementTestGenerationRunBinding? TryUnprotect(RequirementTestGenerationRunRow row)
	{
		try
		{
			return Unprotect(row);
		}
		catch (Exception ex) when (ex is System.Security.Cryptography.CryptographicException
			or JsonException or InvalidDataException or ArgumentException)
		{
			logger.LogWarning(ex, "A stored AI test-generation run {ExecutionId} could not be read and was omitted.", row.ExecutionId);
			return null;
		}
	}

	/// <summary>
	/// Decrypts, deserializes and re-runs Validate, then requires the payload to agree with every
	/// clear column. A protected payload copied into a row with different column values is
	/// therefore rejected.
	/// </summary>
	private RequirementTestGenerationRunBinding Unprotect(RequirementTestGenerationRunRow row)
	{
		var binding = JsonSerializer.Deserialize<RequirementTestGenerationRunBinding>(protector.Unprotect(row.ProtectedBinding), JsonOptions)
			?? throw new InvalidDataException("Die gespeicherte Generierungsbindung ist nicht lesbar.");
		Validate(binding);
		if (!string.Equals(binding.ProjectReference, row.ProjectReference, StringComparison.Ordinal) ||
			!string.Equals(binding.UserReference, row.UserReference, StringComparison.Ordinal) ||
			binding.ExecutionId != row.ExecutionId ||
			binding.CreatedUtc != row.CreatedUtc ||
			row.RequirementId != binding.RequirementId)
		{
			throw new InvalidDataException("Die gespeicherte Generierungsbindung stimmt nicht mit ihrem Datenbankscope überein.");
		}
		return binding;
	}

	/// <summary>
	/// Enforces the binding's ranges: Focus may be null but has at most 1,000 characters, 2 to 10
	/// requested candidates, 1 to 12 sources, output language "de" or "en", and one fixed contract
	/// version.
	/// </summary>
	private static void Validate(RequirementTestGenerationRunBinding binding)
	{
		ArgumentNullException.ThrowIfNull(binding);
		ValidateScope(binding.ProjectReference, binding.UserReference);
		Required(binding.RequirementReference, 160);
		Required(binding.RequirementTitle, 1_000);
		Required(binding.ObjectVersion, 160);
		Required(binding.ContractVersion, 100);
		Required(binding.PrimarySourceId, 160);
		// The requirement reference must be exactly "requirement:" plus the id, e.g. id 42 gives
		// "requirement:42", and the primary source id must equal it (the requirement itself is the primary source).
		if (binding.Focus?.Length > 1_000 || binding.ExecutionId == Guid.Empty || binding.RequirementId <= 0 ||
			binding.CreatedUtc == default || binding.OutputLanguage is not ("de" or "en") ||
			binding.RequestedCandidateCount is < 2 or > 10 ||
			!string.Equals(binding.ContractVersion, "requirement-test-generation/v1", StringComparison.Ordinal) ||
			!string.Equals(binding.RequirementReference, $"requirement:{binding.RequirementId}", StringComparison.Ordinal) ||
			!string.Equals(binding.PrimarySourceId, binding.RequirementReference, StringComparison.Ordinal) ||
			binding.Sources.Count is < 1 or > 12)
		{
			throw new ArgumentException("Die Testfallgenerierungsbindung ist ungültig.", nameof(binding));
		}
		// The set is ordinal, so ids that differ only in case count as distinct. Add returning
		// false marks a duplicate.
		var sourceIds = new HashSet<string>(StringComparer.Ordinal);
		foreach (var source in binding.Sources)
		{
			Required(source.SourceId, 160);
			Required(source.DisplayName, 500);
			Required(source.SourceKind, 100);
			Required(source.ObjectReference, 160);
			if (!ValidIdentifier(source.SourceId) || !sourceIds.Add(source.SourceId))
				throw new ArgumentException("Die Generierungsquellen müssen eindeutig sein.", nameof(binding));
		}
		// Example: requirement id 42 needs a source whose SourceId is "requirement:42", whose
		// SourceKind is "requirement" and whose ObjectReference is "requirement:42". The colon
		// passes ValidIdentifier.
		if (!sourceIds.Contains(binding.PrimarySourceId))
			throw new ArgumentException("Die Primärquelle fehlt in der Generierungsbindung.", nameof(binding));
		// Single cannot meet two matches here, because the loop above has already rejected
		// duplicate ids.
		var primarySource = binding.Sources.Single(source => source.SourceId == binding.PrimarySourceId);
		if (!string.Equals(primarySource.SourceKind, "requirement", StringComparison.Ordinal) ||
			!string.Equals(primarySource.ObjectReference, binding.RequirementReference, StringComparison.Ordinal))
		{
			throw new ArgumentException("Die Primärquelle der Generierungsbindung ist ungültig.", nameof(binding));
		}
	}

	private static void ValidateScope(string projectReference, string userReference)
	{
		Required(projectReference, 300);
		Required(userReference, 300);
	}

	/// <summary>
	/// Rejects null, empty and whitespace-only values, and any value whose Length exceeds the
	/// limit. Length counts UTF-16 code units.
	/// </summary>
	private static void Required(string? value, int maximumLength)
	{
		if (string.IsNullOrWhiteSpace(value) || value.Length > maximumLength)
			throw new ArgumentException("Ein erforderlicher Wert der Generierungsbindung fehlt oder ist zu groß.");
	}

	/// <summary>
	/// char.IsLetterOrDigit is Unicode-aware, so non-ASCII letters and digits pass. An empty string
	/// would pass All, but Required has already rejected it.
	/// </summary>
	private static bool ValidIdentifier(string value) => value.All(character =>
		char.IsLetterOrDigit(character) || character is '-' or '_' or '.' or '/' or ':');
}

/// <summary>
/// Dapper maps the SELECT * columns onto these settable properties by name, so the table's column
/// names must match them.
/// </summary>
internal sealed class RequirementTestGenerationRunRow
{
	public Guid ExecutionId { get; set; }
	public string ProjectReference { get; set; } = string.Empty;
	public string UserReference { get; set; } = string.Empty;
	public int RequirementId { get; set; }
	public string ProtectedBinding { get; set; } = string.Empty;
	public DateTime CreatedUtc { get; set; }
}
