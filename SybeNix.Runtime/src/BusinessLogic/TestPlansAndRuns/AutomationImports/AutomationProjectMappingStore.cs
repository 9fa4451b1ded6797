/*
 * Keeps each project's automation mapping rules as one JSON array in a single Settings row, named
 * from the project's unique ID. Read fetches that row and requires exactly one non-empty string
 * within the size cap. It then deserializes with strict options and validates every rule, and
 * requires each (Source, EnvironmentId, StableId) key to be unique; any failure raises the same
 * ProjectMappingUnavailable error. Change works inside a ReleaseReviewTransaction: it reads the
 * list, then removes, appends or replaces the entry with the rule's key. It writes the
 * re-serialized array back through PersistentDynamicSettings and, except on removal, calls
 * AutomationImportInboxStore.Resolve before committing.
 */
using System.Data;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;

/// <summary>Bounded project-owned mapping specification.</summary>
public static class AutomationProjectMappingStore {
  /// <summary>
  /// Read rejects a stored list longer than this, and Change refuses to add a new key once the list
  /// holds exactly this many.
  /// </summary>
  private const int MaximumEntries = 2000;
  /// <summary>
  /// 4,194,304; Read compares it with the document's character count, Change with its UTF-8 byte
  /// count.
  /// </summary>
  private const int MaximumDocumentLength = 4 * 1024 * 1024;

  /// <summary>
  /// Used for both reading and writing: duplicate property names, unknown members, missing required
  /// constructor parameters and nesting deeper than 4 all make deserialization fail.
  /// </summary>
  private static readonly JsonSerializerOptions jsonOptions = new() {
    AllowDuplicateProperties = false,
    MaxDepth = 4,
    RespectRequiredConstructorParameters = true,
    UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow
  };

  private static string SettingsKey(Project project) {
    // The "N" format writes the GUID as 32 hex digits without hyphens, so the name is the fixed
    // prefix followed by those digits.
    return "AutomationProjectMappingsV1." + project.UniqueID.ToString("N");
  }

  /// <summary>Reads the exact project mapping.</summary>
  public static IReadOnlyList<AutomationProjectMapping> Read(Project project) {
    IAdoNetQuerier querier = project.DataQuerier;
    // TOP 2 is enough to tell one matching row from several without reading them all.
    DataTable table = querier.ExecuteTable("SELECT TOP 2 [Value] FROM [Settings] WHERE [Name]=@Name " +
                                           "AND [ScopeElementID]=@Project " +
                                           "AND ([Scope]='Project' OR [Scope]='RuntimeType') AND " +
                                           "([UserName] IS NULL OR [UserName]='') " +
                                           "AND ([ComputerName] IS NULL OR [ComputerName]='')",
      querier.CreateParameterCollection(querier.CreateParameter("@Name", SettingsKey(project)),
        querier.CreateParameter("@Project", project.ID)));
    // No row means the project has no mappings yet, which is not an error.
    if (table == null || table.Rows.Count == 0) {
      return Array.Empty<AutomationProjectMapping>();
    }
    // Two matching rows, a non-string value such as DBNull, an empty string or an oversized
    // document all count as unavailable.
    if (table.Rows.Count != 1 || table.Rows[0][0] is not string document ||
        document.Length is < 1 or > MaximumDocumentLength) {
      throw new AutomationImportException("ProjectMappingUnavailable", null);
    }
    try {
      AutomationProjectMapping[] entries = JsonSerializer.Deserialize<AutomationProjectMapping[]>(document, jsonOptions);
      // A literal JSON null yields a null array; the Distinct count catches two rules sharing a
      // key.
      if (entries == null || entries.Length > MaximumEntries || entries.Any(rule => rule == null ||
            !IsValidKey(rule) || !IsValidTarget(rule)) || entries.Select(Key).Distinct().Count() != entries.Length) {
        throw new AutomationImportException("ProjectMappingUnavailable", null);
      }
      return entries;
    } catch (JsonException exception) {
      throw new AutomationImportException("ProjectMappingUnavailable", exception);
    }
  }

  /// <summary>Adds or removes one mapping and resolves eligible rows.</summary>
  public static void Change(Project project, AutomationProjectMapping rule, bool remove) {
    // Removal needs only a valid key, while adding or replacing also needs a valid target.
    if (!IsValidKey(rule) || !remove && !IsValidTarget(rule)) {
      throw new AutomationImportException("ProjectMappingUnavailable", null);
    }
    using ReleaseReviewTransaction transaction = new ReleaseReviewTransaction(project);
    // Reading inside the transaction lets a stored document that fails validation block every
    // change, because Read's exception propagates.
    List<AutomationProjectMapping> entries = Read(project).ToList();
    (string Source, int EnvironmentId, string StableId) key = Key(rule);
    // Read guarantees unique keys, so at most one entry can match.
    int index = entries.FindIndex(entry => Key(entry) == key);
    if (remove) {
      // Removing an absent key returns before any write or commit.
      if (index < 0) {
        return;
      }
      entries.RemoveAt(index);
    } else if (index < 0) {
      // Read never returns more than MaximumEntries, so equality is the only full case.
      if (entries.Count == MaximumEntries) {
        throw new AutomationImportException("ProjectMappingLimit", null);
      }
      entries.Add(rule);
    } else {
      AutomationProjectMapping existing = entries[index];
      // For the same variant, null result IDs inherit the stored ones: existing success 7 and
      // failure 9 plus a rule with success null and failure 12 give success 7 and failure 12; with
      // a different variant the nulls stay null.
      if (existing.LibraryVariantId == rule.LibraryVariantId) {
        rule = rule with {
          SuccessResultDefinitionId = rule.SuccessResultDefinitionId ?? existing.SuccessResultDefinitionId,
          FailureResultDefinitionId = rule.FailureResultDefinitionId ?? existing.FailureResultDefinitionId
        };
      }
      // Record equality: an unchanged rule skips the write, but its inbox rows are still resolved
      // and committed.
      if (existing == rule) {
        AutomationImportInboxStore.Resolve(project, rule);
        transaction.Commit();
        return;
      }
      entries[index] = rule;
    }
    string document =
      JsonSerializer.Serialize(entries, jsonOptions);
    // A document can pass the character check on read yet exceed the cap here when it holds
    // multi-byte characters.
    if (Encoding.UTF8.GetByteCount(document) > MaximumDocumentLength) {
      throw new AutomationImportException("ProjectMappingLimit", null);
    }
    new PersistentDynamicSettings(project, project, false, PersistentDynamicSettings.SettingsModes.Global)[
      SettingsKey(project)] = document;
    // Removal only drops the rule; nothing in the inbox is resolved.
    if (!remove) {
      AutomationImportInboxStore.Resolve(project, rule);
    }
    transaction.Commit();
  }

  /// <summary>
  /// Tuple equality compares the strings ordinally and case-sensitively, so "Ci" and "CI" are
  /// distinct keys.
  /// </summary>
  private static (string Source, int EnvironmentId, string StableId)
    Key(AutomationProjectMapping rule) {
    return (rule.Source, rule.EnvironmentId, rule.StableId);
  }

  /// <summary>
  /// Source must be 1 to 200 characters, with no leading or trailing whitespace and no control
  /// characters. EnvironmentId may be 0, and StableId is checked by AutomationImportParser.
  /// </summary>
  private static bool IsValidKey(AutomationProjectMapping rule) {
    return
      rule.Source is { Length: > 0 and <= 200 } && !char.IsWhiteSpace(rule.Source[0]) &&
      !char.IsWhiteSpace(rule.Source[^1]) && !rule.Source.Any(char.IsControl) && rule.EnvironmentId >= 0 &&
      AutomationImportParser.IsStableId(rule.StableId);
  }

  /// <summary>
  /// The variant must be positive, and each result definition may be omitted but must be positive
  /// when given.
  /// </summary>
  private static bool IsValidTarget(AutomationProjectMapping rule) {
    return rule.LibraryVariantId > 0 && rule.SuccessResultDefinitionId is null or > 0 &&
           rule.FailureResultDefinitionId is null or > 0;
  }
}
