using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;

#nullable enable

/// <summary>Decodes, validates and encodes versioned guideline JSON deterministically.</summary>
public sealed class ProjectAiKnowledgeGuidelineDocumentCodec
{
  /// <summary>
  /// Disallowing unmapped members makes any unknown or misspelled property fail decoding, and
  /// case-sensitive names mean a key like "Revision" is never read as "revision". Changing either
  /// setting changes which stored documents load.
  /// </summary>
  private static readonly JsonSerializerOptions Options = new()
  {
    PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
    PropertyNameCaseInsensitive = false,
    UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow,
    WriteIndented = false,
    Converters = { new JsonStringEnumConverter() }
  };

  /// <summary>Decodes a project settings value. Malformed JSON fails closed without returning its contents.</summary>
  /// <param name="json">Raw stored document.</param>
  /// <returns>Normalized document or validation diagnostics.</returns>
  public ProjectAiKnowledgeGuidelineDecodeResult Decode(string? json)
  {
    // A missing, empty or whitespace-only setting is treated as an empty valid document, so a
    // project that never saved guidance still loads and can be saved with expected revision
    // matching the empty document's revision.
    if (string.IsNullOrWhiteSpace(json))
    {
      return ProjectAiKnowledgeGuidelineDecodeResult.Valid(ProjectAiKnowledgeGuidelineDocument.Empty);
    }

    try
    {
      var document = JsonSerializer.Deserialize<ProjectAiKnowledgeGuidelineDocument>(json, Options);
      return Validate(document);
    }
    catch (Exception ex) when (ex is JsonException or NotSupportedException)
    {
      // Only the exception is traced. The result carries a fixed code and path, so no stored
      // content reaches the caller.
      System.Diagnostics.Trace.TraceWarning("AI knowledge-guideline JSON decoding failed: {0}", ex);
      return Invalid("invalid_json", "$");
    }
  }

  /// <summary>Validates every guideline and normalizes the document.</summary>
  /// <param name="document">Decoded document.</param>
  /// <returns>A normalized valid document or stable diagnostics for the invalid portion.</returns>
  public ProjectAiKnowledgeGuidelineDecodeResult Validate(ProjectAiKnowledgeGuidelineDocument? document)
  {
    var issues = new List<AiKnowledgeGuidelineValidationIssue>();
    if (document is null)
    {
      return Invalid("invalid_document", "$");
    }

    // Only version 1 is accepted. Save forces Version to 1, so a caller cannot raise the version
    // through a candidate.
    if (document.Version != 1)
    {
      issues.Add(new("unsupported_version", "$.version"));
    }

    // The upper bound keeps one step of headroom, so the checked increment in Save cannot overflow
    // for a revision that passed validation.
    if (document.Revision is < 0 or > long.MaxValue - 1)
    {
      issues.Add(new("invalid_revision", "$.revision"));
    }

    // Without a list, later per-item checks cannot run, so this returns at once and drops issues
    // already collected above.
    if (document.Guidelines is null)
    {
      return Invalid("guidelines_required", "$.guidelines");
    }

    // The count check only records an issue; the loop still validates every item so all
    // diagnostics are reported together.
    if (document.Guidelines.Count > 100)
    {
      issues.Add(new("too_many_guidelines", "$.guidelines"));
    }

    HashSet<Guid> ids = [];
    var normalized = new List<AiKnowledgeGuideline>(document.Guidelines.Count);
    for (var index = 0; index < document.Guidelines.Count; index++)
    {
      var path = $"$.guidelines[{index}]";
      var item = document.Guidelines[index];
      if (item is null)
      {
        issues.Add(new("guideline_required", path));
        continue;
      }

      // An empty id is reported once and is not added to the set, so two empty ids do not also
      // produce a duplicate issue.
      if (item.Id == Guid.Empty)
      {
        issues.Add(new("guideline_id_required", path + ".id"));
      }
      else if (!ids.Add(item.Id))
      {
        issues.Add(new("duplicate_guideline_id", path + ".id"));
      }

      if (item.ScopeKind != AiKnowledgeGuidelineScopeKind.Project)
      {
        issues.Add(new("invalid_scope", path + ".scopeKind"));
      }

      ValidateCommon(item, path, issues);
      // Items are normalized only while no issue has been found; the normalized list is only used
      // when no issue was found.
      if (issues.Count == 0)
      {
        normalized.Add(Normalize(item));
      }
    }

    return issues.Count == 0
      ? ProjectAiKnowledgeGuidelineDecodeResult.Valid(document with { Guidelines = normalized })
      : ProjectAiKnowledgeGuidelineDecodeResult.Invalid(issues);
  }

  /// <summary>Encodes a document; it validates again so a caller cannot persist an invalid candidate.</summary>
  /// <param name="document">Document to encode.</param>
  /// <returns>Deterministic JSON.</returns>
  public string Encode(ProjectAiKnowledgeGuidelineDocument document)
  {
    // The document is validated here again, so Encode never writes a document that Validate would
    // reject.
    var result = Validate(document);
    if (!result.IsValid || result.Document is null)
    {
      throw new ArgumentException("The knowledge-guideline document is invalid.", nameof(document));
    }

    return JsonSerializer.Serialize(result.Document, Options);
  }

  /// <summary>Validates one global guideline as an independently replaceable item.</summary>
  public static IReadOnlyList<AiKnowledgeGuidelineValidationIssue> ValidateGlobal(AiKnowledgeGuideline item)
  {
    var issues = new List<AiKnowledgeGuidelineValidationIssue>();
    if (item.Id == Guid.Empty)
    {
      issues.Add(new("guideline_id_required", "$.id"));
    }

    if (item.ScopeKind != AiKnowledgeGuidelineScopeKind.Global)
    {
      issues.Add(new("invalid_scope", "$.scopeKind"));
    }

    ValidateCommon(item, "$", issues);
    return issues;
  }

  /// <summary>Trims text and canonicalizes scenario order/case for deterministic hashes and storage.</summary>
  public static AiKnowledgeGuideline Normalize(AiKnowledgeGuideline item) => item with
  {
    Title = item.Title.Trim(),
    Content = item.Content.Trim(),
    ScenarioIds = item.ScenarioIds
      .Select(value => value.Trim())
      .Distinct(StringComparer.OrdinalIgnoreCase)
      .OrderBy(value => value, StringComparer.Ordinal)
      .ToArray()
  };

  private static void ValidateCommon(
    AiKnowledgeGuideline item,
    string path,
    ICollection<AiKnowledgeGuidelineValidationIssue> issues)
  {
    // Checks shared by project and global guidelines. Scope and id rules stay with the callers
    // because their paths differ.
    if (item.ContentVersion <= 0)
    {
      issues.Add(new("invalid_content_version", path + ".contentVersion"));
    }

    if (!Enum.IsDefined(item.ProviderScope))
    {
      issues.Add(new("invalid_provider_scope", path + ".providerScope"));
    }

    if (item.Priority is < -100 or > 100)
    {
      issues.Add(new("invalid_priority", path + ".priority"));
    }

    var scenarioIds = item.ScenarioIds;
    if (scenarioIds is null)
    {
      issues.Add(new("scenarios_required", path + ".scenarioIds"));
      // A null list stops the remaining checks for this item, so validity and timestamp issues are
      // not reported until scenarios exist.
      return;
    }
    else
    {
      if (scenarioIds.Count is < 1 or > 12)
      {
        issues.Add(new("invalid_scenario_count", path + ".scenarioIds"));
      }

      if (scenarioIds.Any(value => !IsScenarioId(value)))
      {
        issues.Add(new("invalid_scenario", path + ".scenarioIds"));
      }

      // Duplicates are compared case-insensitively and untrimmed; " a" and "A" count as distinct
      // here, yet Normalize trims and would then merge them.
      if (scenarioIds.Distinct(StringComparer.OrdinalIgnoreCase).Count() != scenarioIds.Count)
      {
        issues.Add(new("duplicate_scenario", path + ".scenarioIds"));
      }
    }

    // Both bounds must be UTC when present, and the range is half-open, so equal from and until
    // values are rejected.
    if (item.ValidFromUtc is { Kind: not DateTimeKind.Utc }
      || item.ValidUntilUtc is { Kind: not DateTimeKind.Utc }
      || item.ValidFromUtc is not null
      && item.ValidUntilUtc is not null
      && item.ValidFromUtc >= item.ValidUntilUtc)
    {
      issues.Add(new("invalid_validity", path + ".validUntilUtc"));
    }

    if (item.CreatedUtc.Kind != DateTimeKind.Utc || item.UpdatedUtc.Kind != DateTimeKind.Utc
      || item.CreatedUtc > item.UpdatedUtc)
    {
      issues.Add(new("invalid_timestamp", path + ".updatedUtc"));
    }

    foreach (var contentIssue in AiKnowledgeGuidelineContentValidator.Validate(item.Title, item.Content, path))
    {
      issues.Add(contentIssue);
    }
  }

  private static bool IsScenarioId(string value)
  {
    // Scenario ids are 1 to 200 characters of letters, digits and . _ - : / only. Whitespace
    // anywhere fails, so Normalize's trim never changes a valid id.
    if (string.IsNullOrWhiteSpace(value) || value.Length > 200)
    {
      return false;
    }

    return value.All(character =>
      char.IsLetterOrDigit(character) || character is '.' or '_' or '-' or ':' or '/');
  }

  private static ProjectAiKnowledgeGuidelineDecodeResult Invalid(string code, string path) =>
    ProjectAiKnowledgeGuidelineDecodeResult.Invalid([new(code, path)]);
}

/// <summary>Stores the aggregate in the existing project settings without a table or plugin registration.</summary>
public sealed class ProjectAiKnowledgeGuidelineSettingsStore
{
  /// <summary>Reserved raw project setting key.</summary>
  public const string RawSettingsKey = "Ai.KnowledgeGuidelines.v1";

  private readonly ProjectAiKnowledgeGuidelineDocumentCodec codec;

  /// <summary>Initializes the store helper with the deterministic codec.</summary>
  /// <param name="codec">Optional codec override for tests.</param>
  public ProjectAiKnowledgeGuidelineSettingsStore(ProjectAiKnowledgeGuidelineDocumentCodec? codec = null)
  {
    this.codec = codec ?? new ProjectAiKnowledgeGuidelineDocumentCodec();
  }

  /// <summary>Loads and validates the guideline aggregate without mutating project settings.</summary>
  /// <param name="project">Project whose settings are considered the persistence boundary.</param>
  /// <returns>The immutable guideline aggregate.</returns>
  public ProjectAiKnowledgeGuidelineDecodeResult Load(Project project)
  {
    ArgumentNullException.ThrowIfNull(project);
    return codec.Decode(Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToString(
      project.Settings.DynamicSettings[RawSettingsKey]));
  }

  /// <summary>Replaces the whole aggregate only when the caller expected the current revision.</summary>
  /// <param name="project">Project whose settings store the aggregate.</param>
  /// <param name="document">Candidate replacement document.</param>
  /// <param name="expectedRevision">Revision that must still be current.</param>
  /// <returns>A success, conflict or invalid-content result.</returns>
  public ProjectAiKnowledgeGuidelineSaveResult Save(
    Project project,
    ProjectAiKnowledgeGuidelineDocument document,
    long expectedRevision)
  {
    ArgumentNullException.ThrowIfNull(project);
    ArgumentNullException.ThrowIfNull(document);

    // The whole read-compare-write runs under a lock on the settings object, so two saves in this
    // process cannot both pass the revision check for the same revision.
    lock (project.Settings)
    {
      // The current document is re-read inside the lock; a corrupt stored value blocks every save
      // until it is repaired.
      var current = Load(project);
      if (!current.IsValid || current.Document is null)
      {
        return ProjectAiKnowledgeGuidelineSaveResult.InvalidStoredDocument(current.Issues);
      }

      // A negative expected revision is always a conflict, even though the check below would also
      // catch it for a valid stored document.
      if (expectedRevision < 0 || current.Document.Revision != expectedRevision)
      {
        return ProjectAiKnowledgeGuidelineSaveResult.Conflict(current.Document.Revision);
      }

      // The caller's Version and Revision are overwritten. Example: expected revision 4 stores
      // revision 5.
      var candidate = document with
      {
        Version = 1,
        Revision = checked(expectedRevision + 1)
      };
      var validated = codec.Validate(candidate);
      if (!validated.IsValid || validated.Document is null)
      {
        return ProjectAiKnowledgeGuidelineSaveResult.InvalidCandidate(validated.Issues);
      }

      // Encode validates the already validated document again before it is written.
      project.Settings.DynamicSettings[RawSettingsKey] = codec.Encode(validated.Document);
      project.Settings.Store();
      return ProjectAiKnowledgeGuidelineSaveResult.Success(validated.Document);
    }
  }
}

/// <summary>Outcome of replacing the project-level guideline aggregate.</summary>
/// <param name="IsSuccess">Whether the new aggregate was saved.</param>
/// <param name="IsConflict">Whether the caller used a stale revision.</param>
/// <param name="StoredDocumentIsInvalid">Whether existing persisted guidance failed validation.</param>
/// <param name="CurrentRevision">Current revision when available.</param>
/// <param name="Document">Saved aggregate on success.</param>
/// <param name="Issues">Candidate or stored-document validation issues.</param>
public sealed record ProjectAiKnowledgeGuidelineSaveResult(
  bool IsSuccess,
  bool IsConflict,
  bool StoredDocumentIsInvalid,
  long CurrentRevision,
  ProjectAiKnowledgeGuidelineDocument? Document,
  IReadOnlyList<AiKnowledgeGuidelineValidationIssue> Issues)
{
  /// <summary>Creates a successful save result.</summary>
  public static ProjectAiKnowledgeGuidelineSaveResult Success(ProjectAiKnowledgeGuidelineDocument document) =>
    new(true, false, false, document.Revision, document, []);

  /// <summary>Creates a stale-revision result without loading or exposing guideline content.</summary>
  public static ProjectAiKnowledgeGuidelineSaveResult Conflict(long revision) =>
    new(false, true, false, revision, null, []);

  /// <summary>Creates a result for already malformed stored guidance.</summary>
  public static ProjectAiKnowledgeGuidelineSaveResult InvalidStoredDocument(
    IReadOnlyList<AiKnowledgeGuidelineValidationIssue> issues) =>
    new(false, false, true, -1, null, issues);

  /// <summary>Creates a result for a candidate document that failed validation.</summary>
  public static ProjectAiKnowledgeGuidelineSaveResult InvalidCandidate(
    IReadOnlyList<AiKnowledgeGuidelineValidationIssue> issues) =>
    new(false, false, false, -1, null, issues);
}
