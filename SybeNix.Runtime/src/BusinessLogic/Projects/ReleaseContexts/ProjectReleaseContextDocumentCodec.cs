/*
 * Turns release-context JSON into a checked, normalized ProjectReleaseContextDocument and back.
 * Decode deserializes with strict options and passes the result to Validate, which collects every
 * problem as a code plus a JSON path instead of stopping at the first. Validate returns a document
 * only when no issue was found. Encode runs Validate itself and serializes the normalized copy, so
 * the JSON it writes has trimmed text and sorted, deduplicated id lists.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;

/// <summary>
/// Every result built in this code pairs IsValid true with a document and no issues, or IsValid
/// false with a null document and at least one issue.
/// </summary>
public sealed record ProjectReleaseContextDecodeResult(
    bool IsValid,
    ProjectReleaseContextDocument? Document,
    IReadOnlyList<ProjectReleaseContextValidationIssue> Issues)
{
    public static ProjectReleaseContextDecodeResult Valid(ProjectReleaseContextDocument document) =>
        new(true, document, []);

    public static ProjectReleaseContextDecodeResult Invalid(params ProjectReleaseContextValidationIssue[] issues) =>
        new(false, null, issues);
}

/// <summary>
/// Exact project-local document codec: unknown fields are rejected.
/// </summary>
public sealed class ProjectReleaseContextDocumentCodec
{
    /// <summary>
    /// Names are camelCase and case-sensitive, so "Version" does not bind to version. An unknown
    /// property makes deserialization throw, which Decode reports as invalid_json. Enums must be
    /// written as member names because integer values are refused.
    /// </summary>
    private static readonly JsonSerializerOptions SerializerOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = false,
        UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow,
        WriteIndented = false,
        Converters = { new JsonStringEnumConverter(namingPolicy: null, allowIntegerValues: false) }
    };

    public ProjectReleaseContextDecodeResult Decode(string? json)
    {
        // Null, empty or whitespace-only input counts as nothing stored yet and decodes to the
        // empty document rather than an error.
        if (string.IsNullOrWhiteSpace(json))
        {
            return ProjectReleaseContextDecodeResult.Valid(ProjectReleaseContextDocument.Empty);
        }

        try
        {
            ProjectReleaseContextDocument? document =
                JsonSerializer.Deserialize<ProjectReleaseContextDocument>(json, SerializerOptions);

            // The JSON literal null deserializes to a null document, which is reported as
            // invalid_document at the root.
            return document is null
                ? Invalid("invalid_document", "$")
                : Validate(document);
        }
        catch (JsonException)
        {
            // Syntax errors, unknown fields and type mismatches all end here or in the
            // NotSupportedException branch below, so callers see the single code invalid_json for
            // any deserialization failure.
            return Invalid("invalid_json", "$");
        }
        catch (NotSupportedException)
        {
            return Invalid("invalid_json", "$");
        }
    }

    public ProjectReleaseContextDecodeResult Validate(ProjectReleaseContextDocument? document)
    {
        if (document is null)
        {
            return Invalid("invalid_document", "$");
        }

        List<ProjectReleaseContextValidationIssue> issues = [];
        if (document.Version != 1)
        {
            issues.Add(new("unsupported_version", "$.version"));
        }
        // Revision must leave room for one increment: long.MaxValue - 1 passes and long.MaxValue
        // fails, so the store's checked +1 cannot overflow.
        if (document.Revision is < 0 or > long.MaxValue - 1)
        {
            issues.Add(new("invalid_revision", "$.revision"));
        }
        // This is the only check that returns early, because there is no list to walk; version and
        // revision issues found so far are still reported.
        if (document.Contexts is null)
        {
            issues.Add(new("contexts_required", "$.contexts"));
            return new(false, null, issues);
        }
        if (document.Contexts.Count > 100)
        {
            issues.Add(new("too_many_contexts", "$.contexts"));
        }

        List<ProjectReleaseContext> normalized = new(document.Contexts.Count);
        // The first occurrence of an id is accepted and each later one is flagged at its own
        // index; ids A, B, A give duplicate_context_id at $.contexts[2].id.
        HashSet<Guid> identifiers = new();
        for (int index = 0; index < document.Contexts.Count; index++)
        {
            ProjectReleaseContext? entry = document.Contexts[index];
            string path = $"$.contexts[{index}]";
            if (entry is null)
            {
                issues.Add(new("context_required", path));
                continue;
            }

            // Lengths are checked after trimming, so "  Beta  " is stored as "Beta" with length 4,
            // and a whitespace-only title fails title_required.
            string title = entry.Title?.Trim() ?? string.Empty;
            string externalReference = entry.ExternalReference?.Trim() ?? string.Empty;
            if (entry.Id == Guid.Empty)
            {
                issues.Add(new("context_id_required", path + ".id"));
            }
            else if (!identifiers.Add(entry.Id))
            {
                issues.Add(new("duplicate_context_id", path + ".id"));
            }

            if (title.Length == 0)
            {
                issues.Add(new("title_required", path + ".title"));
            }
            else if (title.Length > 200)
            {
                issues.Add(new("title_too_long", path + ".title"));
            }

            // A document passed straight to Validate or Encode can hold any integer cast to the
            // enum, so the range is checked here even though Decode accepts only names.
            if (!Enum.IsDefined(entry.Kind))
            {
                issues.Add(new("invalid_kind", path + ".kind"));
            }
            if (!Enum.IsDefined(entry.Status))
            {
                issues.Add(new("invalid_status", path + ".status"));
            }
            // Equal dates pass and a missing date skips the check; only a start after the end
            // fails, and the issue points at endDate.
            if (entry.StartDate is not null &&
                entry.EndDate is not null &&
                entry.StartDate.Value > entry.EndDate.Value)
            {
                issues.Add(new("invalid_date_range", path + ".endDate"));
            }
            if (externalReference.Length > 500)
            {
                issues.Add(new("external_reference_too_long", path + ".externalReference"));
            }

            IReadOnlyList<int> testPlanIds = NormalizeIds(entry.TestPlanIds, path + ".testPlanIds", issues);
            IReadOnlyList<int> testRunIds = NormalizeIds(entry.TestRunIds, path + ".testRunIds", issues);
            IReadOnlyList<int> requirementIds = NormalizeIds(entry.RequirementIds, path + ".requirementIds", issues);
            // The with-expression builds new entries, so the caller's objects stay unchanged; the
            // copies are used only if the whole document has no issues.
            normalized.Add(entry with
            {
                Title = title,
                ExternalReference = externalReference,
                TestPlanIds = testPlanIds,
                TestRunIds = testRunIds,
                RequirementIds = requirementIds
            });
        }

        if (issues.Count > 0)
        {
            return new(false, null, issues);
        }

        ProjectReleaseContextDocument semanticDocument = document with { Contexts = normalized };
        return ProjectReleaseContextDecodeResult.Valid(semanticDocument);
    }

    public string Encode(ProjectReleaseContextDocument document)
    {
        // Serializing the validated copy instead of the argument is what keeps trimmed strings and
        // sorted id lists in the stored JSON.
        ProjectReleaseContextDecodeResult validation = Validate(document);
        if (!validation.IsValid || validation.Document is null)
        {
            throw new ArgumentException("The release-context document is invalid.", nameof(document));
        }
        return JsonSerializer.Serialize(validation.Document, SerializerOptions);
    }

    /// <summary>
    /// Adds its issues to the shared list and returns the positive ids in ascending order without
    /// repeats. For example, [7, 2, 7] yields [2, 7] plus duplicate_link_id. A null list is an
    /// error, while an empty list is valid.
    /// </summary>
    private static IReadOnlyList<int> NormalizeIds(
        IReadOnlyList<int>? ids,
        string path,
        ICollection<ProjectReleaseContextValidationIssue> issues)
    {
        if (ids is null)
        {
            issues.Add(new("links_required", path));
            return [];
        }
        if (ids.Count > 500)
        {
            issues.Add(new("too_many_links", path));
        }

        SortedSet<int> identifiers = new();
        foreach (int id in ids)
        {
            if (id <= 0)
            {
                issues.Add(new("invalid_link_id", path));
            }
            else if (!identifiers.Add(id))
            {
                issues.Add(new("duplicate_link_id", path));
            }
        }
        return identifiers.ToArray();
    }

    private static ProjectReleaseContextDecodeResult Invalid(string code, string path) =>
        ProjectReleaseContextDecodeResult.Invalid(new ProjectReleaseContextValidationIssue(code, path));
}
