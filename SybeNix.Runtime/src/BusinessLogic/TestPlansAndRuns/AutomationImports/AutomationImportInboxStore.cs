/*
 * Keeps a per-project inbox of stable ids that automation imports reported with no matching
 * mapping rule, stored as one JSON array in the Settings table. CompleteImport adds sightings when
 * a running import finishes, and Resolve drops them once a rule covers them. Read and Write parse
 * and serialize the whole document on each call. Sightings are validated both on the way in and on
 * the way out, and each key plus run id must be unique.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;

public sealed record AutomationImportInboxSighting(
    string Source, int EnvironmentId, string StableId, int RunId, DateTime LastSeenUtc)
{
    /// <summary>
    /// Identifies a stable id within one source and environment. The run id is left out, so Resolve
    /// can match a sighting across runs.
    /// </summary>
    internal (string Source, int EnvironmentId, string StableId) Key => (Source, EnvironmentId, StableId);
}

public static class AutomationImportInboxStore
{
    /// <summary>
    /// Strict parsing: duplicate or unknown properties, missing constructor parameters and nesting
    /// deeper than four levels all fail with JsonException.
    /// </summary>
    private static readonly JsonSerializerOptions jsonOptions = new()
    {
        AllowDuplicateProperties = false,
        MaxDepth = 4,
        RespectRequiredConstructorParameters = true,
        UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow
    };
    private const int MaximumSightings = 10000;
    private const int MaximumDocumentLength = 8 * 1024 * 1024;

    /// <summary>
    /// Uses one settings name per project, with the project's UniqueID written as 32 hex digits and
    /// no hyphens.
    /// </summary>
    private static string SettingsKey(Project project) => $"AutomationImportInboxV1.{project.UniqueID:N}";

    public static IReadOnlyList<AutomationImportInboxSighting> Read(Project project)
    {
        var query = project.DataQuerier;
        // TOP 2 is enough to tell a single row from duplicates, and duplicates make the inbox
        // unavailable instead of one row being picked.
        var table = query.ExecuteTable(
            "SELECT TOP 2 [Value] FROM [Settings] WHERE [Name]=@Name AND [ScopeElementID]=@Project AND ([Scope]='Project' OR [Scope]='RuntimeType') AND ([UserName] IS NULL OR [UserName]='') AND ([ComputerName] IS NULL OR [ComputerName]='')",
            query.CreateParameterCollection(
                query.CreateParameter("@Name", SettingsKey(project)),
                query.CreateParameter("@Project", project.ID)));
        if (table == null || table.Rows.Count == 0)
        {
            return Array.Empty<AutomationImportInboxSighting>();
        }
        // No row means an empty inbox. A non-string, empty or oversized value is an error.
        if (table.Rows.Count != 1 || table.Rows[0][0] is not string json ||
            json.Length == 0 || json.Length > MaximumDocumentLength)
        {
            throw new AutomationImportException("InboxUnavailable");
        }
        try
        {
            var sightings = JsonSerializer.Deserialize<AutomationImportInboxSighting[]>(json, jsonOptions);
            // Entries for the same source, environment and id in runs 5 and 6 are both allowed;
            // two such entries for the same run are rejected.
            if (sightings == null || sightings.Length > MaximumSightings ||
                sightings.Any(sighting => sighting == null || !Valid(sighting)) ||
                sightings.Select(sighting => (sighting.Key, sighting.RunId)).Distinct().Count() != sightings.Length)
            {
                throw new AutomationImportException("InboxUnavailable");
            }
            return sightings;
        }
        catch (JsonException exception)
        {
            throw new AutomationImportException("InboxUnavailable", exception);
        }
    }

    public static void CompleteImport(
        Project project, AutomationImportRecord ledger, string source, int environmentId,
        IEnumerable<string> unknownStableIds, string finalState, string outcomeJson)
    {
        // Sightings are recorded only for a valid source while the ledger is Running. Otherwise
        // only the outcome is written, outside any transaction.
        var identifiers = ValidSource(source) && ledger.State == "Running"
            ? unknownStableIds.Distinct(StringComparer.Ordinal).ToArray()
            : Array.Empty<string>();
        if (identifiers.Length == 0)
        {
            AutomationImportStore.UpdateOutcome(project, ledger.Id, finalState, outcomeJson);
            return;
        }
        using var review = new ReleaseReviewTransaction(project);
        var rules = AutomationProjectMappingStore.Read(project)
            .Where(rule => rule.Source == source && rule.EnvironmentId == environmentId)
            .Select(rule => rule.StableId).ToHashSet(StringComparer.Ordinal);
        // Ids already covered by a mapping rule are dropped. The ledger state is re-read inside
        // the transaction, so an import that stopped running in the meantime records no sightings.
        var active = AutomationImportStore.Read(project, ledger.Id)?.State == "Running"
            ? identifiers.Where(id => !rules.Contains(id)).ToArray()
            : Array.Empty<string>();
        if (active.Length > 0)
        {
            var existing = Read(project).ToDictionary(sighting => (sighting.Key, sighting.RunId));
            foreach (var id in active)
            {
                var sighting = new AutomationImportInboxSighting(
                    source, environmentId, id, ledger.TestRunId, ledger.ImportedUtc);
                if (!Valid(sighting))
                {
                    throw new AutomationImportException("InboxUnavailable");
                }
                var key = (sighting.Key, sighting.RunId);
                // For a repeated key the later LastSeenUtc wins, so importing into the same run
                // again refreshes the time without adding an entry.
                if (!existing.TryGetValue(key, out var current) || current.LastSeenUtc < sighting.LastSeenUtc)
                {
                    existing[key] = sighting;
                }
            }
            Write(project, existing.Values);
        }
        // The outcome is updated on both branches. Commit runs only after the inbox write and the
        // outcome update have returned.
        AutomationImportStore.UpdateOutcome(project, ledger.Id, finalState, outcomeJson);
        review.Commit();
    }

    /// <summary>
    /// Removes every sighting of the rule's source, environment and stable id across all runs, and
    /// writes only when something was removed.
    /// </summary>
    internal static void Resolve(Project project, AutomationProjectMapping rule)
    {
        var current = Read(project);
        var sightings = current
            .Where(sighting => (sighting.Source, sighting.EnvironmentId, sighting.StableId) !=
                (rule.Source, rule.EnvironmentId, rule.StableId))
            .ToArray();
        if (sightings.Length != current.Count)
        {
            Write(project, sightings);
        }
    }

    /// <summary>
    /// Both limits are checked before storing, so more than 10,000 sightings or more than 8 Mi
    /// characters of JSON fails with InboxLimit and nothing is saved.
    /// </summary>
    private static void Write(Project project, IReadOnlyCollection<AutomationImportInboxSighting> sightings)
    {
        if (sightings.Count > MaximumSightings)
        {
            throw new AutomationImportException("InboxLimit");
        }
        var json = JsonSerializer.Serialize(sightings, jsonOptions);
        if (json.Length > MaximumDocumentLength)
        {
            throw new AutomationImportException("InboxLimit");
        }
        var settings = new PersistentDynamicSettings(
            project, project, false, PersistentDynamicSettings.SettingsModes.Global);
        settings[SettingsKey(project)] = json;
    }

    /// <summary>
    /// Environment id 0 is accepted, but the run id must be positive, the timestamp must be UTC and
    /// the stable id must pass the parser's check.
    /// </summary>
    private static bool Valid(AutomationImportInboxSighting sighting) =>
        ValidSource(sighting.Source) && sighting.EnvironmentId >= 0 && sighting.RunId > 0 &&
        sighting.LastSeenUtc.Kind == DateTimeKind.Utc &&
        AutomationImportParser.IsStableId(sighting.StableId);

    /// <summary>
    /// A source must be 1 to 200 characters, with no leading or trailing whitespace and no control
    /// characters.
    /// </summary>
    private static bool ValidSource(string source) =>
        source is { Length: > 0 and <= 200 } &&
        !char.IsWhiteSpace(source[0]) && !char.IsWhiteSpace(source[^1]) &&
        !source.Any(char.IsControl);
}
