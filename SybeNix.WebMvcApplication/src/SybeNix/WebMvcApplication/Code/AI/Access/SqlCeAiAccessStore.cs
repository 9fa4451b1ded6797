/*
 * Stores AI access settings in SQLite through Dapper: one settings row per scope (scope kind plus
 * normalized reference) and any number of allow or deny rules per scope, each keyed by subject
 * kind and normalized subject reference. Every public method first checks cancellation, validates
 * or normalizes its input with the private helpers, and uses a fresh connection from the injected
 * factory. The work runs synchronously and the returned task is already complete. Writes replace
 * rows instead of updating them: SaveScope and UpsertRule delete the matching row before
 * inserting, and ReplaceProjectPolicyAsync runs a scope save, a delete of all project rules and
 * the rule inserts in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Data.Sqlite;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Access;

/// <summary>
/// SQLite-Speicher für die globalen und projektbezogenen KI-Zugriffe.
/// </summary>
public sealed class SqlCeAiAccessStore : IAiAccessStore
{
	/// <summary>
	/// Erstellt einen neuen SQLite-Speicher.
	/// </summary>
	/// <param name="connectionFactory">Verbindungsfabrik der KI-Datenbank.</param>
	public SqlCeAiAccessStore(IAiAdminDatabaseConnectionFactory connectionFactory)
	{
		// The factory is the only shared state; each call creates and disposes its own connection.
		this.connectionFactory = connectionFactory;
	}

	/// <inheritdoc />
	public Task<AiAccessScopeSettings?> GetScopeAsync(AiAccessScopeKind scopeKind,
		string scopeReference, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		// The lookup key must be normalized exactly as SaveScope writes it, so a Project reference
		// of "  P1 " finds the row stored as "P1", and any Installation reference finds the single
		// installation row.
		string normalizedScope = NormalizeScope(scopeKind, scopeReference);
		using SqliteConnection db = connectionFactory.CreateConnection();
		// Dapper's QuerySingleOrDefault returns null when no row matches and throws if several do;
		// SaveScope's delete-then-insert keeps one row per key for writes made here.
		AiAccessScopeRow? row = db.QuerySingleOrDefault<AiAccessScopeRow>(
			"SELECT * FROM [AiAccessScopes]\r\n" +
			"WHERE [ScopeKind] = @ScopeKind AND [ScopeReference] = @ScopeReference",
			new
			{
				ScopeKind = (int)scopeKind,
				ScopeReference = normalizedScope
			});
		// A missing row yields null, not a default settings object, so callers can tell an unsaved
		// scope apart.
		return Task.FromResult(row == null ? null : Map(row));
	}

	/// <inheritdoc />
	public Task<IReadOnlyList<AiAccessRule>> ListRulesAsync(AiAccessScopeKind scopeKind,
		string scopeReference, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		string normalizedScope = NormalizeScope(scopeKind, scopeReference);
		using SqliteConnection db = connectionFactory.CreateConnection();
		IEnumerable<AiAccessRuleRow> rows = db.Query<AiAccessRuleRow>(
			"SELECT * FROM [AiAccessRules]\r\n" +
			"WHERE [ScopeKind] = @ScopeKind AND [ScopeReference] = @ScopeReference\r\n" +
			"ORDER BY [SubjectKind], [SubjectReference]",
			new
			{
				ScopeKind = (int)scopeKind,
				ScopeReference = normalizedScope
			});
		// Maps every row into an immutable list while the connection is still in scope; an unknown
		// scope gives an empty list.
		IReadOnlyList<AiAccessRule> result = [.. rows.Select(Map)];
		return Task.FromResult(result);
	}

	/// <inheritdoc />
	public Task SaveScopeAsync(AiAccessScopeSettings settings, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		Validate(settings);
		using SqliteConnection db = connectionFactory.CreateConnection();
		SaveScope(db, settings);
		return Task.CompletedTask;
	}

	/// <inheritdoc />
	public Task UpsertRuleAsync(AiAccessRule rule, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		Validate(rule);
		using SqliteConnection db = connectionFactory.CreateConnection();
		UpsertRule(db, rule);
		return Task.CompletedTask;
	}

	/// <inheritdoc />
	public Task DeleteRuleAsync(Guid ruleId, AiAccessScopeKind scopeKind,
		string scopeReference, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		// The delete also matches scope kind and reference, so a rule id from another scope
		// removes nothing and raises no error.
		string normalizedScope = NormalizeScope(scopeKind, scopeReference);
		using SqliteConnection db = connectionFactory.CreateConnection();
		db.Execute(
			"DELETE FROM [AiAccessRules]\r\n" +
			"WHERE [RuleId] = @RuleId AND [ScopeKind] = @ScopeKind AND [ScopeReference] = @ScopeReference",
			new
			{
				RuleId = ruleId,
				ScopeKind = (int)scopeKind,
				ScopeReference = normalizedScope
			});
		return Task.CompletedTask;
	}

	/// <inheritdoc />
	public Task ReplaceProjectPolicyAsync(AiAccessScopeSettings settings,
		IReadOnlyCollection<AiAccessRule> rules, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		// All input is checked before the connection is opened, so an invalid rule leaves the
		// database untouched.
		if (rules == null)
		{
			throw new ArgumentNullException(nameof(rules));
		}
		Validate(settings);
		// Only Project scopes can be replaced as a whole; an Installation settings object is
		// rejected here.
		if (settings.ScopeKind != AiAccessScopeKind.Project)
		{
			throw new ArgumentException(
				"Nur eine Projekt-Policy kann vollständig ersetzt werden.", nameof(settings));
		}
		foreach (AiAccessRule rule in rules)
		{
			Validate(rule);
			// Each rule must name the same scope kind and, ignoring case, the same reference as
			// the settings.
			if (rule.ScopeKind != settings.ScopeKind ||
				!string.Equals(rule.ScopeReference, settings.ScopeReference, StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException(
					"Eine KI-Zugriffsregel gehört nicht zum angegebenen Projekt.", nameof(rules));
			}
		}
		using SqliteConnection db = connectionFactory.CreateConnection();
		// Opened explicitly because BeginTransaction needs an open connection; the helpers below
		// receive the transaction so all their statements share it.
		db.Open();
		using SqliteTransaction transaction = db.BeginTransaction();
		// If any step throws before Commit, the transaction is disposed uncommitted and the
		// earlier statements are rolled back.
		SaveScope(db, settings, transaction);
		// Removes every rule of the project, so rules missing from the list disappear; an empty
		// list leaves the project with no rules.
		db.Execute(
			"DELETE FROM [AiAccessRules] WHERE [ScopeKind] = @ScopeKind AND [ScopeReference] = @ScopeReference",
			new
			{
				ScopeKind = (int)settings.ScopeKind,
				ScopeReference = NormalizeScope(settings.ScopeKind, settings.ScopeReference)
			}, transaction);
		foreach (AiAccessRule rule in rules)
		{
			UpsertRule(db, rule, transaction);
		}
		transaction.Commit();
		return Task.CompletedTask;
	}

	/// <summary>
	/// Speichert den administrativen Bereichsschalter innerhalb einer SQLite-Verbindung.
	/// </summary>
	/// <param name="db">Geöffnete Datenbankverbindung.</param>
	/// <param name="settings">Zu speichernde Einstellung.</param>
	/// <param name="transaction">Optionale geteilte Transaktion.</param>
	private static void SaveScope(IDbConnection db, AiAccessScopeSettings settings,
		IDbTransaction? transaction = null)
	{
		// Deleting before inserting turns the insert into a replace of the scope row.
		string normalizedScope = NormalizeScope(settings.ScopeKind, settings.ScopeReference);
		db.Execute(
			"DELETE FROM [AiAccessScopes] WHERE [ScopeKind] = @ScopeKind AND [ScopeReference] = @ScopeReference",
			new
			{
				ScopeKind = (int)settings.ScopeKind,
				ScopeReference = normalizedScope
			}, transaction);
		// A default ModifiedUtc in the settings is replaced by the current UTC time.
		db.Execute(
			"INSERT INTO [AiAccessScopes]\r\n" +
			"\t([ScopeKind], [ScopeReference], [IsEnabled], [DefaultEffect], [ModifiedUtc])\r\n" +
			"VALUES\r\n" +
			"\t(@ScopeKind, @ScopeReference, @IsEnabled, @DefaultEffect, @ModifiedUtc)",
			new
			{
				ScopeKind = (int)settings.ScopeKind,
				ScopeReference = normalizedScope,
				settings.IsEnabled,
				DefaultEffect = (int)settings.DefaultEffect,
				ModifiedUtc = settings.ModifiedUtc == default ? DateTime.UtcNow : settings.ModifiedUtc
			}, transaction);
	}

	/// <summary>
	/// Ersetzt einen Zugriffseintrag innerhalb einer SQLite-Verbindung.
	/// </summary>
	/// <param name="db">Geöffnete Datenbankverbindung.</param>
	/// <param name="rule">Zu speichernde Regel.</param>
	/// <param name="transaction">Optionale geteilte Transaktion.</param>
	private static void UpsertRule(IDbConnection db, AiAccessRule rule,
		IDbTransaction? transaction = null)
	{
		// The delete matches scope and subject but not RuleId, so saving a rule for a subject that
		// already has one replaces it even when the ids differ.
		string normalizedScope = NormalizeScope(rule.ScopeKind, rule.ScopeReference);
		string normalizedSubject = NormalizeSubject(rule.SubjectKind, rule.SubjectReference);
		db.Execute(
			"DELETE FROM [AiAccessRules]\r\n" +
			"WHERE [ScopeKind] = @ScopeKind AND [ScopeReference] = @ScopeReference\r\n" +
			"\tAND [SubjectKind] = @SubjectKind AND [SubjectReference] = @SubjectReference",
			new
			{
				ScopeKind = (int)rule.ScopeKind,
				ScopeReference = normalizedScope,
				SubjectKind = (int)rule.SubjectKind,
				SubjectReference = normalizedSubject
			}, transaction);
		// Read once so CreatedUtc and ModifiedUtc get the same time when both are defaulted.
		DateTime now = DateTime.UtcNow;
		db.Execute(
			"INSERT INTO [AiAccessRules]\r\n" +
			"\t([RuleId], [ScopeKind], [ScopeReference], [SubjectKind], [SubjectReference],\r\n" +
			"\t [Effect], [CreatedUtc], [ModifiedUtc])\r\n" +
			"VALUES\r\n" +
			"\t(@RuleId, @ScopeKind, @ScopeReference, @SubjectKind, @SubjectReference,\r\n" +
			"\t @Effect, @CreatedUtc, @ModifiedUtc)",
			new
			{
				RuleId = rule.RuleId == Guid.Empty ? Guid.NewGuid() : rule.RuleId,
				ScopeKind = (int)rule.ScopeKind,
				ScopeReference = normalizedScope,
				SubjectKind = (int)rule.SubjectKind,
				SubjectReference = normalizedSubject,
				Effect = (int)rule.Effect,
				CreatedUtc = rule.CreatedUtc == default ? now : rule.CreatedUtc,
				ModifiedUtc = rule.ModifiedUtc == default ? now : rule.ModifiedUtc
			}, transaction);
	}

	/// <summary>
	/// Normalisiert die Referenz des Zugriffsbereichs.
	/// </summary>
	/// <param name="kind">Bereich.</param>
	/// <param name="value">Eingabewert.</param>
	/// <returns>Normalisierte Referenz.</returns>
	private static string NormalizeScope(AiAccessScopeKind kind, string? value)
	{
		// Installation scope ignores the given value and always stores the fixed key
		// "$installation"; other kinds are trimmed, with null treated as empty.
		string normalized = kind == AiAccessScopeKind.Installation
			? "$installation"
			: value?.Trim() ?? string.Empty;
		// Empty, whitespace-only or longer-than-300-character references throw, and the validators
		// rely on this throw.
		if (string.IsNullOrWhiteSpace(normalized) || normalized.Length > 300)
		{
			throw new ArgumentException("Der KI-Zugriffsbereich ist ungültig.", nameof(value));
		}
		return normalized;
	}

	/// <summary>
	/// Normalisiert eine Subjektreferenz.
	/// </summary>
	/// <param name="kind">Subjektart.</param>
	/// <param name="value">Normalisierende Eingabe.</param>
	/// <returns>Normalisierte Subjektreferenz.</returns>
	public static string NormalizeSubject(AiAccessSubjectKind kind, string? value)
	{
		// Login names are upper-cased after trimming, so " alice " and "Alice" both become
		// "ALICE"; other subject kinds keep their case.
		string normalized = value?.Trim() ?? string.Empty;
		if (string.IsNullOrWhiteSpace(normalized) || normalized.Length > 300)
		{
			throw new ArgumentException("Das KI-Zugriffssubjekt ist ungültig.", nameof(value));
		}
		return kind == AiAccessSubjectKind.LoginName
			? normalized.ToUpperInvariant()
			: normalized;
	}

	/// <summary>
	/// Validation only runs the normalizers for their exceptions and discards the results.
	/// </summary>
	private static void Validate(AiAccessScopeSettings settings)
	{
		if (settings == null)
		{
			throw new ArgumentNullException(nameof(settings));
		}
		NormalizeScope(settings.ScopeKind, settings.ScopeReference);
		// Scope settings may use Inherit as default effect, unlike rules, which must allow or deny.
		if (settings.DefaultEffect is not (AiAccessEffect.Inherit or AiAccessEffect.Allow or AiAccessEffect.Deny))
		{
			throw new ArgumentException("Der Standardzugriff ist ungültig.",
				nameof(settings));
		}
	}

	/// <summary>
	/// Rules need an explicit Allow or Deny, and the subject kind must fit the scope: login names
	/// only for Installation rules, and anything but login names for Project rules.
	/// </summary>
	private static void Validate(AiAccessRule rule)
	{
		if (rule == null)
		{
			throw new ArgumentNullException(nameof(rule));
		}
		NormalizeScope(rule.ScopeKind, rule.ScopeReference);
		NormalizeSubject(rule.SubjectKind, rule.SubjectReference);
		if (rule.Effect is not (AiAccessEffect.Allow or AiAccessEffect.Deny))
		{
			throw new ArgumentException("Eine Zugriffsregel muss zulassen oder sperren.", nameof(rule));
		}
		if (rule.ScopeKind == AiAccessScopeKind.Installation &&
			rule.SubjectKind != AiAccessSubjectKind.LoginName)
		{
			throw new ArgumentException(
				"Globale KI-Regeln müssen einen Anmeldenamen verwenden.", nameof(rule));
		}
		if (rule.ScopeKind == AiAccessScopeKind.Project &&
			rule.SubjectKind == AiAccessSubjectKind.LoginName)
		{
			throw new ArgumentException(
				"Projektregeln müssen Benutzer, Gruppen oder Rollen verwenden.", nameof(rule));
		}
	}

	/// <summary>
	/// Integer columns are cast back to enums without a range check.
	/// </summary>
	private static AiAccessScopeSettings Map(AiAccessScopeRow row)
	{
		return new(
			(AiAccessScopeKind)row.ScopeKind,
			row.ScopeReference,
			row.IsEnabled,
			(AiAccessEffect)row.DefaultEffect,
			row.ModifiedUtc);
	}

	private static AiAccessRule Map(AiAccessRuleRow row)
	{
		return new(
			row.RuleId,
			(AiAccessScopeKind)row.ScopeKind,
			row.ScopeReference,
			(AiAccessSubjectKind)row.SubjectKind,
			row.SubjectReference,
			(AiAccessEffect)row.Effect,
			row.CreatedUtc,
			row.ModifiedUtc);
	}

	private readonly IAiAdminDatabaseConnectionFactory connectionFactory;

	/// <summary>
	/// Dapper fills these classes by matching column names from SELECT * to property names.
	/// </summary>
	private sealed class AiAccessScopeRow
	{
		public int ScopeKind { get; set; }
		public string ScopeReference { get; set; } = string.Empty;
		public bool IsEnabled { get; set; }
		public int DefaultEffect { get; set; }
		public DateTime ModifiedUtc { get; set; }
	}

	private sealed class AiAccessRuleRow
	{
		public Guid RuleId { get; set; }
		public int ScopeKind { get; set; }
		public string ScopeReference { get; set; } = string.Empty;
		public int SubjectKind { get; set; }
		public string SubjectReference { get; set; } = string.Empty;
		public int Effect { get; set; }
		public DateTime CreatedUtc { get; set; }
		public DateTime ModifiedUtc { get; set; }
	}
}
