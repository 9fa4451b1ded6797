/*
 * Stores AI provider connections, profile-to-connection bindings and custom setup templates in
 * three SQLite tables through Dapper, using a new connection from the injected factory for each
 * call. Every write validates its input before touching the database. Each upsert opens a
 * transaction, counts rows with the key, runs either an UPDATE or an INSERT, and then commits.
 * Connections and templates are soft-deleted through an IsDeleted flag that the get and list reads
 * filter out. The private row classes mirror the table columns and are mapped to domain objects by
 * ToConnection and ToTemplate. All work runs synchronously, and each method returns an already
 * completed task.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Administration;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence;

public sealed class SqlCeAiProviderSetupStore : IAiProviderSetupStore
{
	/// <summary>
	/// Source of every SQLite connection; each method creates its own and disposes it through a
	/// using declaration, so no connection is shared between calls.
	/// </summary>
	private IAiAdminDatabaseConnectionFactory connectionFactory;

	public Task UpsertBindingAsync(AiProviderProfileBinding binding, CancellationToken cancellationToken)
	{
		// Cancellation is checked once, before validation and I/O; after this point the method
		// runs to completion.
		cancellationToken.ThrowIfCancellationRequested();
		ArgumentNullException.ThrowIfNull(binding);
		ValidateIdentifier(binding.ProfileId, "ProfileId");
		ValidateIdentifier(binding.ConnectionId, "ConnectionId");
		// The template key is not limited to identifier characters, only to non-blank and at most
		// 300 characters; a key built by ToTemplate ("custom:" plus a 36-character GUID, 43
		// characters) passes.
		if (string.IsNullOrWhiteSpace(binding.TemplateKey) || binding.TemplateKey.Length > 300)
		{
			throw new ArgumentException("Die Vorlagenreferenz ist ungültig.", "binding");
		}
		// One timestamp feeds both CreatedUtc and ModifiedUtc on insert, so a new row shows
		// identical values.
		DateTime now = DateTime.UtcNow;
		using Microsoft.Data.Sqlite.SqliteConnection sqliteConnection = connectionFactory.CreateConnection();
		// The connection is opened explicitly because BeginTransaction requires an open
		// connection.
		sqliteConnection.Open();
		using Microsoft.Data.Sqlite.SqliteTransaction sqliteTransaction = sqliteConnection.BeginTransaction();
		// The existence count and the following write run inside the same transaction, so both are
		// committed together.
		bool flag = sqliteConnection.ExecuteScalar<int>("SELECT COUNT(*) FROM [AiProviderProfileBindings] WHERE [ProfileId] = @ProfileId", new
		{
			ProfileId = binding.ProfileId
		}, sqliteTransaction) > 0;
		if (flag)
		{
			// The UPDATE leaves CreatedUtc untouched and rewrites only the connection, the
			// template key and ModifiedUtc.
			sqliteConnection.Execute("UPDATE [AiProviderProfileBindings]\r\nSET [ConnectionId] = @ConnectionId, [TemplateKey] = @TemplateKey, [ModifiedUtc] = @ModifiedUtc\r\nWHERE [ProfileId] = @ProfileId", new
			{
				ProfileId = binding.ProfileId,
				ConnectionId = binding.ConnectionId,
				TemplateKey = binding.TemplateKey,
				ModifiedUtc = now
			}, sqliteTransaction);
		}
		else
		{
			sqliteConnection.Execute("INSERT INTO [AiProviderProfileBindings]\r\n([ProfileId], [ConnectionId], [TemplateKey], [CreatedUtc], [ModifiedUtc])\r\nVALUES (@ProfileId, @ConnectionId, @TemplateKey, @CreatedUtc, @ModifiedUtc)", new
			{
				ProfileId = binding.ProfileId,
				ConnectionId = binding.ConnectionId,
				TemplateKey = binding.TemplateKey,
				CreatedUtc = now,
				ModifiedUtc = now
			}, sqliteTransaction);
		}
		((System.Data.Common.DbTransaction)sqliteTransaction).Commit();
		// If any statement throws before Commit, disposing the uncommitted transaction rolls it
		// back, so no partial upsert is stored.
		return Task.CompletedTask;
	}

	/// <summary>
	/// Returns null when no row matches; Dapper opens and closes the unopened connection itself,
	/// and QuerySingleOrDefault throws if more than one row has the profile id.
	/// </summary>
	public Task<AiProviderProfileBinding?> GetBindingAsync(string profileId, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		ValidateIdentifier(profileId, "profileId");
		using Microsoft.Data.Sqlite.SqliteConnection sqliteConnection = connectionFactory.CreateConnection();
		return Task.FromResult(sqliteConnection.QuerySingleOrDefault<AiProviderProfileBinding>("SELECT * FROM [AiProviderProfileBindings] WHERE [ProfileId] = @ProfileId", new
		{
			ProfileId = profileId
		}));
	}

	/// <summary>
	/// Returns the bindings of one connection sorted by ProfileId, or an empty list when there are
	/// none.
	/// </summary>
	public Task<IReadOnlyList<AiProviderProfileBinding>> ListBindingsAsync(string connectionId, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		ValidateIdentifier(connectionId, "connectionId");
		using Microsoft.Data.Sqlite.SqliteConnection sqliteConnection = connectionFactory.CreateConnection();
		AiProviderProfileBinding[] value = sqliteConnection.Query<AiProviderProfileBinding>("SELECT * FROM [AiProviderProfileBindings] WHERE [ConnectionId] = @ConnectionId ORDER BY [ProfileId]", new
		{
			ConnectionId = connectionId
		}).ToArray();
		return Task.FromResult((IReadOnlyList<AiProviderProfileBinding>)value);
	}

	public Task<IReadOnlyList<AiProviderConnection>> ListConnectionsAsync(CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		using Microsoft.Data.Sqlite.SqliteConnection sqliteConnection = connectionFactory.CreateConnection();
		// Soft-deleted connections are skipped, and ConnectionId breaks ties between equal display
		// names so the order is stable. Rows go through ConnectionRow because enums are stored as
		// integers and governance data as JSON.
		AiProviderConnection[] value = (from row in sqliteConnection.Query<ConnectionRow>("SELECT * FROM [AiProviderConnections]\r\nWHERE [IsDeleted] = 0\r\nORDER BY [DisplayName], [ConnectionId]")
			select ToConnection(row)).ToArray();
		return Task.FromResult((IReadOnlyList<AiProviderConnection>)value);
	}

	public Task<AiProviderConnection?> GetConnectionAsync(string connectionId, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		ValidateIdentifier(connectionId, "connectionId");
		using Microsoft.Data.Sqlite.SqliteConnection sqliteConnection = connectionFactory.CreateConnection();
		ConnectionRow connectionRow = sqliteConnection.QuerySingleOrDefault<ConnectionRow>("SELECT * FROM [AiProviderConnections] WHERE [ConnectionId] = @ConnectionId AND [IsDeleted] = 0", new
		{
			ConnectionId = connectionId
		});
		// Returns null both for an unknown id and for a soft-deleted connection.
		return Task.FromResult(connectionRow == null ? null : ToConnection(connectionRow));
	}

	public Task<bool> ConnectionIdExistsAsync(string connectionId, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		ValidateIdentifier(connectionId, "connectionId");
		using Microsoft.Data.Sqlite.SqliteConnection sqliteConnection = connectionFactory.CreateConnection();
		// Unlike the reads, this count ignores IsDeleted, so the id of a soft-deleted connection
		// still reports as existing.
		int num = sqliteConnection.ExecuteScalar<int>("SELECT COUNT(*) FROM [AiProviderConnections] WHERE [ConnectionId] = @ConnectionId", new
		{
			ConnectionId = connectionId
		});
		return Task.FromResult(num > 0);
	}

	public Task UpsertConnectionAsync(AiProviderConnection connection, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		ArgumentNullException.ThrowIfNull(connection);
		// All field rules are checked before a connection is opened, so invalid input never starts
		// a transaction.
		ValidateConnection(connection);
		DateTime now = DateTime.UtcNow;
		using Microsoft.Data.Sqlite.SqliteConnection sqliteConnection = connectionFactory.CreateConnection();
		sqliteConnection.Open();
		using Microsoft.Data.Sqlite.SqliteTransaction sqliteTransaction = sqliteConnection.BeginTransaction();
		bool flag = sqliteConnection.ExecuteScalar<int>("SELECT COUNT(*) FROM [AiProviderConnections] WHERE [ConnectionId] = @ConnectionId", new
		{
			ConnectionId = connection.ConnectionId
		}, sqliteTransaction) > 0;
		// One parameter object serves both the UPDATE and the INSERT. Optional trims text and
		// turns blank values into null, and governance is stored as serialized JSON. CreatedUtc
		// keeps the caller's value unless it is default, in which case it becomes now, and only
		// the INSERT writes it.
		var objectToSerialize = new
		{
			ConnectionId = connection.ConnectionId,
			DisplayName = connection.DisplayName.Trim(),
			ProviderKind = (int)connection.ProviderKind,
			DataZone = (int)connection.DataZone,
			BaseUrl = Optional(connection.BaseUrl),
			DataGovernanceJson = System.Text.Json.JsonSerializer.Serialize(connection.DataGovernance),
			InternalNotes = Optional(connection.InternalNotes),
			DocumentationUrl = Optional(connection.DocumentationUrl),
			SecretSourceKind = (int)connection.SecretSourceKind,
			SecretReference = connection.SecretReference,
			LastProbeSucceeded = connection.LastProbeSucceeded,
			LastProbeMessage = Optional(connection.LastProbeMessage),
			LastProbeUtc = connection.LastProbeUtc,
			CreatedUtc = ((connection.CreatedUtc == default(DateTime)) ? now : connection.CreatedUtc),
			ModifiedUtc = now
		};
		if (flag)
		{
			// The UPDATE also sets IsDeleted to 0, so upserting the id of a soft-deleted
			// connection restores it.
			sqliteConnection.Execute("UPDATE [AiProviderConnections] SET\r\n\t[DisplayName] = @DisplayName, [ProviderKind] = @ProviderKind, [DataZone] = @DataZone,\r\n\t[BaseUrl] = @BaseUrl, [DataGovernanceJson] = @DataGovernanceJson,\r\n\t[InternalNotes] = @InternalNotes, [DocumentationUrl] = @DocumentationUrl,\r\n\t[SecretSourceKind] = @SecretSourceKind, [SecretReference] = @SecretReference,\r\n\t[IsDeleted] = 0, [LastProbeSucceeded] = @LastProbeSucceeded,\r\n\t[LastProbeMessage] = @LastProbeMessage, [LastProbeUtc] = @LastProbeUtc,\r\n\t[ModifiedUtc] = @ModifiedUtc\r\nWHERE [ConnectionId] = @ConnectionId", objectToSerialize, sqliteTransaction);
		}
		else
		{
			sqliteConnection.Execute("INSERT INTO [AiProviderConnections]\r\n(\r\n\t[ConnectionId], [DisplayName], [ProviderKind], [DataZone], [BaseUrl],\r\n\t[DataGovernanceJson], [InternalNotes], [DocumentationUrl], [SecretSourceKind],\r\n\t[SecretReference], [IsDeleted], [LastProbeSucceeded], [LastProbeMessage],\r\n\t[LastProbeUtc], [CreatedUtc], [ModifiedUtc]\r\n)\r\nVALUES\r\n(\r\n\t@ConnectionId, @DisplayName, @ProviderKind, @DataZone, @BaseUrl,\r\n\t@DataGovernanceJson, @InternalNotes, @DocumentationUrl, @SecretSourceKind,\r\n\t@SecretReference, 0, @LastProbeSucceeded, @LastProbeMessage,\r\n\t@LastProbeUtc, @CreatedUtc, @ModifiedUtc\r\n)", objectToSerialize, sqliteTransaction);
		}
		((System.Data.Common.DbTransaction)sqliteTransaction).Commit();
		return Task.CompletedTask;
	}

	public Task UpdateProbeAsync(string connectionId, bool succeeded, string? message, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		ValidateIdentifier(connectionId, "connectionId");
		using Microsoft.Data.Sqlite.SqliteConnection sqliteConnection = connectionFactory.CreateConnection();
		// The probe message is cut to 500 characters instead of being rejected. Soft-deleted or
		// unknown ids affect zero rows without an error. LastProbeUtc and ModifiedUtc get the same
		// instant.
		sqliteConnection.Execute("UPDATE [AiProviderConnections]\r\nSET [LastProbeSucceeded] = @Succeeded, [LastProbeMessage] = @Message,\r\n\t[LastProbeUtc] = @Now, [ModifiedUtc] = @Now\r\nWHERE [ConnectionId] = @ConnectionId AND [IsDeleted] = 0", new
		{
			ConnectionId = connectionId,
			Succeeded = succeeded,
			Message = Limit(message, 500),
			Now = DateTime.UtcNow
		});
		return Task.CompletedTask;
	}

	public Task SoftDeleteConnectionAsync(string connectionId, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		ValidateIdentifier(connectionId, "connectionId");
		using Microsoft.Data.Sqlite.SqliteConnection sqliteConnection = connectionFactory.CreateConnection();
		// There is no IsDeleted filter, so repeating the call only refreshes ModifiedUtc, and an
		// unknown id changes nothing.
		sqliteConnection.Execute("UPDATE [AiProviderConnections] SET [IsDeleted] = 1, [ModifiedUtc] = @Now WHERE [ConnectionId] = @ConnectionId", new
		{
			ConnectionId = connectionId,
			Now = DateTime.UtcNow
		});
		return Task.CompletedTask;
	}

	/// <summary>
	/// SecretReference must meet the same character rules as an id. The Unknown enum members are
	/// rejected even though they are defined. Optional texts are checked with ?., so null passes
	/// the length limits.
	/// </summary>
	private static void ValidateConnection(AiProviderConnection connection)
	{
		ValidateIdentifier(connection.ConnectionId, "ConnectionId");
		ValidateIdentifier(connection.SecretReference, "SecretReference");
		// Lengths are measured before any trimming, so a 301-character display name fails even if
		// trimming would shorten it, and an all-space name fails the blank check.
		if (string.IsNullOrWhiteSpace(connection.DisplayName) || connection.DisplayName.Length > 300 || !Enum.IsDefined(typeof(AiProviderKind), connection.ProviderKind) || connection.ProviderKind == AiProviderKind.Unknown || !Enum.IsDefined(typeof(AiDataZone), connection.DataZone) || connection.DataZone == AiDataZone.Unknown || connection.InternalNotes?.Length > 10000 || connection.DocumentationUrl?.Length > 1000 || connection.LastProbeMessage?.Length > 500)
		{
			throw new ArgumentException("Die KI-Providerverbindung ist ungültig.", "connection");
		}
		ValidateDocumentationUrl(connection.DocumentationUrl);
	}

	private static void ValidateDocumentationUrl(string? value)
	{
		if (!string.IsNullOrWhiteSpace(value))
		{
			bool flag = !Uri.TryCreate(value, UriKind.Absolute, out Uri? result);
			if (flag || !(result!.Scheme is "http" or "https") || !string.IsNullOrEmpty(result.UserInfo))
			{
				throw new ArgumentException("Der Dokumentationslink muss eine gültige HTTP(S)-URL sein.", "value");
			}
		}
	}

	/// <summary>
	/// Keeps the first maximumLength characters: a 600-character message becomes its first 500,
	/// while shorter strings and null are returned as they are.
	/// </summary>
	private static string? Limit(string? value, int maximumLength)
	{
		if (value?.Length > maximumLength)
		{
			return value.Substring(0, maximumLength);
		}
		return value;
	}

	/// <summary>
	/// Stored integers are cast back to enums without a range check. Blank JSON, or JSON that
	/// deserializes to null such as "null", yields a default AiProfileDataGovernance.
	/// </summary>
	private static AiProviderConnection ToConnection(ConnectionRow row)
	{
		AiProviderConnection aiProviderConnection = new AiProviderConnection
		{
			ConnectionId = row.ConnectionId,
			DisplayName = row.DisplayName,
			ProviderKind = (AiProviderKind)row.ProviderKind,
			DataZone = (AiDataZone)row.DataZone,
			BaseUrl = row.BaseUrl,
			DataGovernance = (string.IsNullOrWhiteSpace(row.DataGovernanceJson) ? new AiProfileDataGovernance() : (System.Text.Json.JsonSerializer.Deserialize<AiProfileDataGovernance>(row.DataGovernanceJson) ?? new AiProfileDataGovernance())),
			InternalNotes = row.InternalNotes,
			DocumentationUrl = row.DocumentationUrl,
			SecretSourceKind = (AiSecretSourceKind)row.SecretSourceKind,
			SecretReference = row.SecretReference,
			LastProbeSucceeded = row.LastProbeSucceeded,
			LastProbeMessage = row.LastProbeMessage,
			LastProbeUtc = row.LastProbeUtc,
			CreatedUtc = row.CreatedUtc,
			ModifiedUtc = row.ModifiedUtc
		};
		return aiProviderConnection;
	}

	public SqlCeAiProviderSetupStore(IAiAdminDatabaseConnectionFactory connectionFactory)
	{
		this.connectionFactory = connectionFactory;
	}

	/// <summary>
	/// An id must be non-blank, at most 200 characters, and made only of char.IsLetterOrDigit
	/// characters or - . / : _. For example, "custom:abc-1" passes, while "a b" fails on the space.
	/// The exception carries the given parameter name.
	/// </summary>
	private static void ValidateIdentifier(string value, string parameterName)
	{
		if (string.IsNullOrWhiteSpace(value) || value.Length > 200 || value.Any((char character) => !char.IsLetterOrDigit(character) && character != '-' && character != '.' && character != '/' && character != ':' && character != '_'))
		{
			throw new ArgumentException("Die KI-Einrichtungs-ID ist ungültig.", parameterName);
		}
	}

	/// <summary>
	/// Example: "  x " becomes "x", and "   " becomes null, so blank optional values are stored as
	/// NULL.
	/// </summary>
	private static string? Optional(string? value)
	{
		if (!string.IsNullOrWhiteSpace(value))
		{
			return value.Trim();
		}
		return null;
	}

	/// <summary>
	/// Splits on any line ending, trims each entry and drops empty ones, so "a\r\n\r\n b \n" gives
	/// ["a", "b"]; this reverses JoinLines except that blank or padded entries come back dropped or
	/// trimmed.
	/// </summary>
	private static string[] SplitLines(string? value)
	{
		return (value ?? string.Empty).Split(new string[3] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
	}

	private static string JoinLines(IReadOnlyList<string> values)
	{
		// Entries are joined with the platform newline, which SplitLines accepts in all three
		// forms.
		return string.Join(Environment.NewLine, values);
	}

	public Task<IReadOnlyList<AiSetupTemplate>> ListCustomTemplatesAsync(CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		using Microsoft.Data.Sqlite.SqliteConnection sqliteConnection = connectionFactory.CreateConnection();
		// Only templates that are both enabled and not deleted are listed, ordered by display
		// name.
		AiSetupTemplate[] value = (from row in sqliteConnection.Query<TemplateRow>("SELECT * FROM [AiSetupTemplates] WHERE [IsDeleted] = 0 AND [IsEnabled] = 1 ORDER BY [DisplayName]")
			select ToTemplate(row)).ToArray();
		return Task.FromResult((IReadOnlyList<AiSetupTemplate>)value);
	}

	public Task<AiSetupTemplate?> GetCustomTemplateAsync(Guid templateId, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		using Microsoft.Data.Sqlite.SqliteConnection sqliteConnection = connectionFactory.CreateConnection();
		// Filters on IsDeleted but not on IsEnabled, so a disabled template that is not deleted is
		// found here even though the list omits it.
		TemplateRow templateRow = sqliteConnection.QuerySingleOrDefault<TemplateRow>("SELECT * FROM [AiSetupTemplates] WHERE [TemplateId] = @TemplateId AND [IsDeleted] = 0", new
		{
			TemplateId = templateId
		});
		return Task.FromResult(templateRow == null ? null : ToTemplate(templateRow));
	}

	public Task UpsertCustomTemplateAsync(AiSetupTemplate template, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		ArgumentNullException.ThrowIfNull(template);
		ValidateTemplate(template);
		// Value cannot throw here, because ValidateTemplate has already rejected templates without
		// a CustomTemplateId.
		Guid value = template.CustomTemplateId!.Value;
		DateTime now = DateTime.UtcNow;
		using Microsoft.Data.Sqlite.SqliteConnection sqliteConnection = connectionFactory.CreateConnection();
		sqliteConnection.Open();
		using Microsoft.Data.Sqlite.SqliteTransaction sqliteTransaction = sqliteConnection.BeginTransaction();
		bool flag = sqliteConnection.ExecuteScalar<int>("SELECT COUNT(*) FROM [AiSetupTemplates] WHERE [TemplateId] = @TemplateId", new
		{
			TemplateId = value
		}, sqliteTransaction) > 0;
		// CreatedUtc is set to now but only the INSERT writes it; an update keeps the stored
		// creation time. The provider lists are stored as newline-joined text.
		var objectToSerialize = new
		{
			TemplateId = value,
			DisplayName = template.DisplayName.Trim(),
			ProviderKind = (int)template.ProviderKind,
			Description = Optional(template.Description),
			DocumentationUrl = Optional(template.DocumentationUrl),
			ModelId = Optional(template.ModelId),
			SelectionStrategy = (int)template.SelectionStrategy,
			RequireZeroDataRetention = template.RequireZeroDataRetention,
			DataCollectionMode = (int)template.DataCollectionMode,
			AllowProviderFallbacks = template.AllowProviderFallbacks,
			RequireParameters = template.RequireParameters,
			ProviderOrderText = JoinLines(template.ProviderOrder),
			AllowedProvidersText = JoinLines(template.AllowedProviders),
			CreatedUtc = now,
			ModifiedUtc = now
		};
		if (flag)
		{
			// An update also sets IsEnabled to 1 and IsDeleted to 0, so saving a soft-deleted
			// template brings it back into the list.
			sqliteConnection.Execute("UPDATE [AiSetupTemplates] SET\r\n\t[DisplayName] = @DisplayName, [ProviderKind] = @ProviderKind, [Description] = @Description,\r\n\t[DocumentationUrl] = @DocumentationUrl, [ModelId] = @ModelId,\r\n\t[SelectionStrategy] = @SelectionStrategy,\r\n\t[RequireZeroDataRetention] = @RequireZeroDataRetention,\r\n\t[DataCollectionMode] = @DataCollectionMode,\r\n\t[AllowProviderFallbacks] = @AllowProviderFallbacks,\r\n\t[RequireParameters] = @RequireParameters,\r\n\t[ProviderOrderText] = @ProviderOrderText, [AllowedProvidersText] = @AllowedProvidersText,\r\n\t[IsEnabled] = 1, [IsDeleted] = 0, [ModifiedUtc] = @ModifiedUtc\r\nWHERE [TemplateId] = @TemplateId", objectToSerialize, sqliteTransaction);
		}
		else
		{
			sqliteConnection.Execute("INSERT INTO [AiSetupTemplates]\r\n(\r\n\t[TemplateId], [DisplayName], [ProviderKind], [Description], [DocumentationUrl], [ModelId],\r\n\t[SelectionStrategy], [RequireZeroDataRetention], [DataCollectionMode],\r\n\t[AllowProviderFallbacks], [RequireParameters], [ProviderOrderText], [AllowedProvidersText],\r\n\t[IsEnabled], [IsDeleted], [CreatedUtc], [ModifiedUtc]\r\n)\r\nVALUES\r\n(\r\n\t@TemplateId, @DisplayName, @ProviderKind, @Description, @DocumentationUrl, @ModelId,\r\n\t@SelectionStrategy, @RequireZeroDataRetention, @DataCollectionMode,\r\n\t@AllowProviderFallbacks, @RequireParameters, @ProviderOrderText, @AllowedProvidersText,\r\n\t1, 0, @CreatedUtc, @ModifiedUtc\r\n)", objectToSerialize, sqliteTransaction);
		}
		((System.Data.Common.DbTransaction)sqliteTransaction).Commit();
		return Task.CompletedTask;
	}

	public Task SoftDeleteCustomTemplateAsync(Guid templateId, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		using Microsoft.Data.Sqlite.SqliteConnection sqliteConnection = connectionFactory.CreateConnection();
		// Deletion clears IsEnabled as well as setting IsDeleted, so the template drops out of
		// both the list and the get query.
		sqliteConnection.Execute("UPDATE [AiSetupTemplates] SET [IsEnabled] = 0, [IsDeleted] = 1, [ModifiedUtc] = @Now WHERE [TemplateId] = @TemplateId", new
		{
			TemplateId = templateId,
			Now = DateTime.UtcNow
		});
		return Task.CompletedTask;
	}

	private static void ValidateTemplate(AiSetupTemplate template)
	{
		// Built-in templates and templates without a CustomTemplateId are rejected. Unlike
		// ValidateConnection, AiProviderKind.Unknown is not excluded here. Each provider list may
		// hold at most 30 entries, while the entries themselves are not length-checked.
		if (!template.CustomTemplateId.HasValue || template.IsBuiltIn || string.IsNullOrWhiteSpace(template.DisplayName) || template.DisplayName.Length > 300 || template.Description.Length > 4000 || template.ModelId?.Length > 300 || !Enum.IsDefined(typeof(AiProviderKind), template.ProviderKind) || !Enum.IsDefined(typeof(AiModelSelectionStrategy), template.SelectionStrategy) || !Enum.IsDefined(typeof(AiOpenRouterDataCollectionMode), template.DataCollectionMode) || template.ProviderOrder.Count > 30 || template.AllowedProviders.Count > 30)
		{
			throw new ArgumentException("Die benutzerdefinierte KI-Einrichtungsvorlage ist ungültig.", "template");
		}
		ValidateDocumentationUrl(template.DocumentationUrl);
	}

	/// <summary>
	/// The key has the form "custom:" followed by the GUID in hyphenated D format, which is what
	/// binding template keys can refer to. IsBuiltIn is not set here, and a NULL description
	/// becomes an empty string.
	/// </summary>
	private static AiSetupTemplate ToTemplate(TemplateRow row)
	{
		return new AiSetupTemplate
		{
			TemplateKey = $"custom:{row.TemplateId:D}",
			CustomTemplateId = row.TemplateId,
			DisplayName = row.DisplayName,
			ProviderKind = (AiProviderKind)row.ProviderKind,
			Description = (row.Description ?? string.Empty),
			DocumentationUrl = row.DocumentationUrl,
			ModelId = row.ModelId,
			SelectionStrategy = (AiModelSelectionStrategy)row.SelectionStrategy,
			RequireZeroDataRetention = row.RequireZeroDataRetention,
			DataCollectionMode = (AiOpenRouterDataCollectionMode)row.DataCollectionMode,
			AllowProviderFallbacks = row.AllowProviderFallbacks,
			RequireParameters = row.RequireParameters,
			ProviderOrder = SplitLines(row.ProviderOrderText),
			AllowedProviders = SplitLines(row.AllowedProvidersText)
		};
	}

	/// <summary>
	/// Property names match the AiProviderConnections columns, so Dapper maps SELECT * by name.
	/// Enum columns are read as int and converted in ToConnection.
	/// </summary>
	private sealed class ConnectionRow
	{
		public int ProviderKind { get; set; }

		public int DataZone { get; set; }

		public string? BaseUrl { get; set; }

		public string? DataGovernanceJson { get; set; }

		public string? InternalNotes { get; set; }

		public string? DocumentationUrl { get; set; }

		public int SecretSourceKind { get; set; }

		/// <summary>
		/// Nullable, so rows that have no probe result map to null instead of false.
		/// </summary>
		public bool? LastProbeSucceeded { get; set; }

		public string? LastProbeMessage { get; set; }

		public DateTime? LastProbeUtc { get; set; }

		public DateTime CreatedUtc { get; set; }

		public DateTime ModifiedUtc { get; set; }

		public string ConnectionId { get; set; } = string.Empty;

		public string DisplayName { get; set; } = string.Empty;

		public string SecretReference { get; set; } = string.Empty;
	}

	/// <summary>
	/// Mirrors the AiSetupTemplates columns. The two provider lists arrive as newline-joined text,
	/// and ToTemplate splits them back into arrays.
	/// </summary>
	private sealed class TemplateRow
	{
		public Guid TemplateId { get; set; }

		public int ProviderKind { get; set; }

		public string? Description { get; set; }

		public string? DocumentationUrl { get; set; }

		public string? ModelId { get; set; }

		public int SelectionStrategy { get; set; }

		public bool RequireZeroDataRetention { get; set; }

		public int DataCollectionMode { get; set; }

		public bool AllowProviderFallbacks { get; set; }

		public bool RequireParameters { get; set; }

		public string? ProviderOrderText { get; set; }

		public string? AllowedProvidersText { get; set; }

		public string DisplayName { get; set; } = string.Empty;
	}
}
