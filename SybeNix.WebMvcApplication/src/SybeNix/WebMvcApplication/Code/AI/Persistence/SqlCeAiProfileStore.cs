/*
 * Keeps AI provider profiles in an `AiProviderProfiles` table, using Dapper over a SQLite
 * connection from the injected factory. Writes go through `UpsertAsync`, which checks the profile
 * with the validator and flattens it into column values: enums become integers and nested options
 * become JSON. Reads go through `ToProfile`, which reverses that mapping. Deletion is soft: rows
 * are flagged, and every read filters flagged rows out. Each method opens and disposes its own
 * connection, so calls share no state besides the two constructor dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Dapper;
using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence;

public sealed class SqlCeAiProfileStore : IAiProfileStore, IAiProfileAdministrationStore
{
  private readonly IAiAdminDatabaseConnectionFactory _connectionFactory;
  private readonly AiProviderProfileValidator _validator;

  public SqlCeAiProfileStore(IAiAdminDatabaseConnectionFactory connectionFactory, AiProviderProfileValidator validator)
    {
    _connectionFactory = connectionFactory;
    _validator = validator;
    }

  #region ***** Profilverwaltung *****

  /// <summary>
  /// Runs synchronously and returns a completed task; the token is checked only on entry. An
  /// invalid profile throws `ArgumentException` before any connection opens, with all validator
  /// errors joined by newlines.
  /// </summary>
  public Task UpsertAsync(AiProviderProfile profile, CancellationToken cancellationToken)
    {
    cancellationToken.ThrowIfCancellationRequested();

    AiProfileValidationResult validation = _validator.Validate(profile);
    if (!validation.IsValid)
      {
      throw new ArgumentException(string.Join(Environment.NewLine, validation.Errors));
      }

    DateTime now = DateTime.UtcNow;
    // A fresh version GUID is stamped on every successful write, so readers can detect any change
    // by comparing versions.
    Guid configurationVersion = Guid.NewGuid();

    using SqliteConnection connection = _connectionFactory.CreateConnection();
    connection.Open();
    using SqliteTransaction transaction = connection.BeginTransaction();

    // The existence check and the following write share one transaction. `COUNT(*)` also matches
    // soft-deleted rows, so upserting a deleted id takes the UPDATE branch, which sets `IsDeleted`
    // back to 0 and revives the row.
    bool exists = connection.ExecuteScalar<int>(@"SELECT COUNT(*) FROM [AiProviderProfiles] WHERE [ProfileId] = @ProfileId", new { profile.ProfileId }, transaction) > 0;
    var values = CreateDatabaseValues(profile, configurationVersion, now);

    // The UPDATE leaves `CreatedUtc` unchanged; only `ModifiedUtc` takes the new timestamp from
    // `values`.
    if (exists)
      {
      connection.Execute(@"UPDATE [AiProviderProfiles] SET
	[DisplayName] = @DisplayName, [ProviderKind] = @ProviderKind, [DataZone] = @DataZone,
	[IsEnabled] = @IsEnabled, [IsTestOnly] = @IsTestOnly, [IsDeleted] = 0,
	[BaseUrl] = @BaseUrl, [ModelId] = @ModelId, [OpenAiApiMode] = @OpenAiApiMode,
	[OpenRouterOptionsJson] = @OpenRouterOptionsJson, [DataGovernanceJson] = @DataGovernanceJson,
	[FallbackModelIdsJson] = @FallbackModelIdsJson, [CapabilitiesJson] = @CapabilitiesJson,
	[SecretSourceKind] = @SecretSourceKind, [SecretReference] = @SecretReference,
	[ConfigurationVersion] = @ConfigurationVersion, [ModifiedUtc] = @ModifiedUtc
WHERE [ProfileId] = @ProfileId", values, transaction);
      }
    else
      {
      // A new row always starts with `IsDeleted` = 0 and with `CreatedUtc` equal to `ModifiedUtc`.
      connection.Execute(@"INSERT INTO [AiProviderProfiles]
(
	[ProfileId], [DisplayName], [ProviderKind], [DataZone], [IsEnabled], [IsTestOnly], [IsDeleted],
	[BaseUrl], [ModelId], [OpenAiApiMode], [OpenRouterOptionsJson], [DataGovernanceJson], [FallbackModelIdsJson], [CapabilitiesJson], [SecretSourceKind],
	[SecretReference], [ConfigurationVersion], [CreatedUtc], [ModifiedUtc]
)
VALUES
(
	@ProfileId, @DisplayName, @ProviderKind, @DataZone, @IsEnabled, @IsTestOnly, 0,
	@BaseUrl, @ModelId, @OpenAiApiMode, @OpenRouterOptionsJson, @DataGovernanceJson, @FallbackModelIdsJson, @CapabilitiesJson, @SecretSourceKind,
	@SecretReference, @ConfigurationVersion, @CreatedUtc, @ModifiedUtc
)", values, transaction);
      }

    // If anything above throws, `Commit` is skipped and disposing the transaction discards the
    // pending write.
    transaction.Commit();
    return Task.CompletedTask;
    }

  /// <summary>
  /// Runs without a transaction or an existence check. An unknown id updates zero rows and returns
  /// silently. A matching row is also disabled and gets a new configuration version.
  /// </summary>
  public Task SoftDeleteAsync(string profileId, CancellationToken cancellationToken)
    {
    cancellationToken.ThrowIfCancellationRequested();
    ValidateProfileId(profileId);

    using SqliteConnection connection = _connectionFactory.CreateConnection();
    connection.Execute(@"UPDATE [AiProviderProfiles]
SET [IsEnabled] = 0, [IsDeleted] = 1,
	[ConfigurationVersion] = @ConfigurationVersion, [ModifiedUtc] = @ModifiedUtc
WHERE [ProfileId] = @ProfileId", new { ProfileId = profileId, ConfigurationVersion = Guid.NewGuid(), ModifiedUtc = DateTime.UtcNow });
    return Task.CompletedTask;
    }

  /// <summary>
  /// Enums are stored as their integer values, and options, governance and fallback lists as
  /// `System.Text.Json` text. Capabilities use `AiContractJson` instead, and `ToProfile` must read
  /// them back the same way. Without a secret reference, both secret columns are written as null.
  /// </summary>
  private static object CreateDatabaseValues(AiProviderProfile profile, Guid configurationVersion, DateTime now)
    => new
      {
        profile.ProfileId,
        profile.DisplayName,
        ProviderKind = (int)profile.ProviderKind,
        DataZone = (int)profile.DataZone,
        profile.IsEnabled,
        profile.IsTestOnly,
        profile.BaseUrl,
        profile.ModelId,
        OpenAiApiMode = (int)profile.OpenAiApiMode,
        OpenRouterOptionsJson = JsonSerializer.Serialize(profile.OpenRouterOptions),
        DataGovernanceJson = JsonSerializer.Serialize(profile.DataGovernance),
        FallbackModelIdsJson = JsonSerializer.Serialize(profile.FallbackModelIds),
        CapabilitiesJson = AiContractJson.Serialize(profile.ConfiguredCapabilities),
        SecretSourceKind = profile.SecretReference is null ? null : (int?)profile.SecretReference.SourceKind,
        SecretReference = profile.SecretReference?.Reference,
        ConfigurationVersion = configurationVersion,
        CreatedUtc = now,
        ModifiedUtc = now,
      };

  #endregion
  #region ***** Auflistung *****

  /// <summary>
  /// Soft-deleted rows are excluded. Ordering by `ProfileId` after `DisplayName` keeps the order
  /// stable when two profiles share a display name. `ToArray` materializes the result before the
  /// connection is disposed.
  /// </summary>
  public Task<IReadOnlyList<AiProviderProfile>> ListAsync(CancellationToken cancellationToken)
    {
    cancellationToken.ThrowIfCancellationRequested();
    using SqliteConnection connection = _connectionFactory.CreateConnection();
    IEnumerable<AiProviderProfileRow> rows = connection.Query<AiProviderProfileRow>(@"SELECT * FROM [AiProviderProfiles]
WHERE [IsDeleted] = 0
ORDER BY [DisplayName], [ProfileId]");
    return Task.FromResult<IReadOnlyList<AiProviderProfile>>(rows.Select(ToProfile).ToArray());
    }

  /// <summary>
  /// Returns null for both unknown and soft-deleted ids. Dapper's `QuerySingleOrDefault` throws if
  /// more than one row matches.
  /// </summary>
  public Task<AiProviderProfile?> GetAsync(string profileId, CancellationToken cancellationToken)
    {
    cancellationToken.ThrowIfCancellationRequested();
    ValidateProfileId(profileId);
    using SqliteConnection connection = _connectionFactory.CreateConnection();
    AiProviderProfileRow? row = connection.QuerySingleOrDefault<AiProviderProfileRow>(@"SELECT * FROM [AiProviderProfiles]
WHERE [ProfileId] = @ProfileId AND [IsDeleted] = 0", new { ProfileId = profileId });
    return Task.FromResult(row is null ? null : ToProfile(row));
    }

  /// <summary>
  /// Runs the same query as `GetAsync` but also returns the row's version and timestamps, which
  /// `ToProfile` alone drops.
  /// </summary>
  public Task<AiStoredProviderProfile?> GetStoredAsync(string profileId, CancellationToken cancellationToken)
    {
    cancellationToken.ThrowIfCancellationRequested();
    ValidateProfileId(profileId);
    using SqliteConnection connection = _connectionFactory.CreateConnection();
    AiProviderProfileRow? row = connection.QuerySingleOrDefault<AiProviderProfileRow>(@"SELECT * FROM [AiProviderProfiles]
WHERE [ProfileId] = @ProfileId AND [IsDeleted] = 0", new { ProfileId = profileId });
    return Task.FromResult(row is null ? null : new AiStoredProviderProfile
      {
        Profile = ToProfile(row),
        ConfigurationVersion = row.ConfigurationVersion,
        CreatedUtc = row.CreatedUtc,
        ModifiedUtc = row.ModifiedUtc,
      });
    }

  /// <summary>
  /// For example, `""` or `"   "` fails, a 200-character id passes, and a 201-character id fails.
  /// `UpsertAsync` does not call this check and relies on the validator instead.
  /// </summary>
  private static void ValidateProfileId(string profileId)
    {
    if (string.IsNullOrWhiteSpace(profileId) || profileId.Length > 200)
      {
      throw new ArgumentException("Die KI-Profil-ID ist ungültig.", nameof(profileId));
      }
    }

  /// <summary>
  /// Integer columns are cast back to enums without a range check. A secret reference is rebuilt
  /// only when `SecretSourceKind` is non-null, and a null reference text becomes an empty string.
  /// </summary>
  private static AiProviderProfile ToProfile(AiProviderProfileRow row)
    => new AiProviderProfile
      {
        ProfileId = row.ProfileId,
        DisplayName = row.DisplayName,
        ProviderKind = (AiProviderKind)row.ProviderKind,
        DataZone = (AiDataZone)row.DataZone,
        IsEnabled = row.IsEnabled,
        IsTestOnly = row.IsTestOnly,
        BaseUrl = row.BaseUrl,
        ModelId = row.ModelId,
        OpenAiApiMode = (AiOpenAiApiMode)row.OpenAiApiMode,
        OpenRouterOptions = DeserializeOpenRouterOptions(row.OpenRouterOptionsJson),
        DataGovernance = DeserializeDataGovernance(row.DataGovernanceJson),
        FallbackModelIds = DeserializeFallbackModels(row.FallbackModelIdsJson),
        ConfiguredCapabilities = DeserializeCapabilities(row.CapabilitiesJson),
        SecretReference = row.SecretSourceKind is null ? null : new AiSecretReference
          {
            SourceKind = (AiSecretSourceKind)row.SecretSourceKind.Value,
            Reference = row.SecretReference ?? string.Empty,
          },
      };

  /// <summary>
  /// An empty or whitespace column yields an empty list. The JSON literal `null` deserializes to
  /// null and falls back to an empty list as well.
  /// </summary>
  private static IReadOnlyList<string> DeserializeFallbackModels(string? json)
    => string.IsNullOrWhiteSpace(json) ? Array.Empty<string>() : JsonSerializer.Deserialize<string[]>(json) ?? Array.Empty<string>();

  /// <summary>
  /// Only an empty or whitespace column falls back to a new model; any other text is handed to
  /// `AiContractJson` unchanged.
  /// </summary>
  private static AiProviderCapabilitiesModel DeserializeCapabilities(string? json)
    => string.IsNullOrWhiteSpace(json) ? new AiProviderCapabilitiesModel() : AiContractJson.Deserialize<AiProviderCapabilitiesModel>(json);

  /// <summary>
  /// Both an empty column and the JSON literal `null` produce default options instead of null.
  /// </summary>
  private static AiOpenRouterProfileOptions DeserializeOpenRouterOptions(string? json)
    => string.IsNullOrWhiteSpace(json) ? new AiOpenRouterProfileOptions() : JsonSerializer.Deserialize<AiOpenRouterProfileOptions>(json) ?? new AiOpenRouterProfileOptions();

  /// <summary>
  /// Falls back to a new governance object the same way as `DeserializeOpenRouterOptions`.
  /// </summary>
  private static AiProfileDataGovernance DeserializeDataGovernance(string? json)
    => string.IsNullOrWhiteSpace(json) ? new AiProfileDataGovernance() : JsonSerializer.Deserialize<AiProfileDataGovernance>(json) ?? new AiProfileDataGovernance();

  #endregion
  }

/// <summary>
/// Dapper-mappable row pairing a request hash with an execution id. `RequestHash` starts as an
/// empty string, so it is never null even if no column fills it.
/// </summary>
internal sealed class AiIdempotencyRow
  {
  public string RequestHash { get; set; } = string.Empty;
  public Guid ExecutionId { get; set; }
  }

/// <summary>
/// Dapper-mappable pair of an execution id and an optional start time; a database null maps to a
/// null `StartedUtc`.
/// </summary>
internal sealed class AiClaimCandidate
  {
  public Guid ExecutionId { get; set; }
  public DateTime? StartedUtc { get; set; }
  }
