/*
 * Converts the stored glossary JSON string into a validated, normalized document and back again.
 * Decode deserializes with strict options and passes the result to Validate. Validate collects
 * every problem it finds, each with a JSON-path-like location, and on success returns a copy whose
 * entries are normalized. Encode runs Validate again and serializes only that normalized copy, so
 * anything written obeys the same rules as anything read. Global entries are checked through
 * ValidateGlobal and ValidateGlobalSet, which share the common field rules and the alias-chain
 * rule with project documents.
 */
using System.Diagnostics;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;

/// <summary>
/// Stores glossary payloads as non-indented JSON.
/// Decoding accepts indented payloads; encoding remains non-indented.
/// </summary>
public sealed class ProjectGlossaryDocumentCodec
{
    public ProjectGlossaryDecodeResult Decode(string? json)
    {
        // A missing or blank payload reads as an empty glossary that is valid, so a project with
        // no stored setting loads without issues.
        if (string.IsNullOrWhiteSpace(json))
        {
            return ProjectGlossaryDecodeResult.Valid(ProjectGlossaryDocument.Empty);
        }

        try
        {
            var document = JsonSerializer.Deserialize<ProjectGlossaryDocument>(json, Options);
            return Validate(document);
        }
        catch (Exception exception) when (exception is JsonException or NotSupportedException)
        {
            Trace.TraceWarning("Project glossary JSON decoding failed: {0}", exception);
            // Parse details go only to the trace output; the caller gets a single issue at the
            // root path.
            return Invalid("invalid_json", "$");
        }
    }

    public ProjectGlossaryDecodeResult Validate(ProjectGlossaryDocument? document)
    {
        // A null document, and null entries below, end validation at once with a single issue.
        // Every other rule adds to the issue list and lets the checks continue.
        if (document == null)
        {
            return Invalid("invalid_document", "$");
        }

        var issues = new List<ProjectGlossaryValidationIssue>();
        if (document.Version != 1)
        {
            issues.Add(new ProjectGlossaryValidationIssue("unsupported_version", "$.version"));
        }

        // Capping the revision one below long.MaxValue keeps the store's checked expectedRevision
        // + 1 from overflowing.
        if (document.Revision is < 0 or > long.MaxValue - 1L)
        {
            issues.Add(new ProjectGlossaryValidationIssue("invalid_revision", "$.revision"));
        }

        if (document.Entries == null)
        {
            return Invalid("entries_required", "$.entries");
        }

        // Exceeding the limit is reported, but every entry is still checked so the caller sees all
        // issues in one pass.
        if (document.Entries.Count > 250)
        {
            issues.Add(new ProjectGlossaryValidationIssue("too_many_entries", "$.entries"));
        }

        // An empty Guid never goes into this set, so several entries with no id each get
        // entry_id_required rather than duplicate_entry_id.
        var ids = new HashSet<Guid>();
        var entries = new List<ProjectGlossaryEntry>(document.Entries.Count);
        for (int index = 0; index < document.Entries.Count; index++)
        {
            var entry = document.Entries[index];
            string path = $"$.entries[{index}]";
            if (entry == null)
            {
                issues.Add(new ProjectGlossaryValidationIssue("entry_required", path));
                // Null entries keep a placeholder, so the alias-chain check below skips them while
                // its indices stay aligned with the source positions.
                entries.Add(null!);
                continue;
            }

            if (entry.Id == Guid.Empty)
            {
                issues.Add(new ProjectGlossaryValidationIssue("entry_id_required", path + ".id"));
            }
            else if (!ids.Add(entry.Id))
            {
                issues.Add(new ProjectGlossaryValidationIssue("duplicate_entry_id", path + ".id"));
            }

            // Project documents accept only project-scoped entries; global entries go through
            // ValidateGlobal.
            if (entry.ScopeKind != ProjectGlossaryScopeKind.Project)
            {
                issues.Add(new ProjectGlossaryValidationIssue("invalid_scope", path + ".scopeKind"));
            }

            ValidateCommon(entry, path, issues);
            // Rules are checked on the raw entry, but the normalized copy is kept for the
            // alias-chain check and for the returned document.
            entries.Add(Normalize(entry));
        }

        ValidateNoAliasChains(entries, "$.entries", issues);
        if (issues.Count > 0)
        {
            return ProjectGlossaryDecodeResult.Invalid(issues);
        }

        // The with-expression keeps every other document field and swaps in the normalized entry
        // list; the input document is left unchanged.
        return ProjectGlossaryDecodeResult.Valid(document with { Entries = entries });
    }

    public string Encode(ProjectGlossaryDocument document)
    {
        // Invalid input throws instead of returning issues, so callers should call Validate first
        // if they need the details.
        var validation = Validate(document);
        if (!validation.IsValid || validation.Document == null)
        {
            throw new ArgumentException("The project glossary document is invalid.", nameof(document));
        }

        return JsonSerializer.Serialize(validation.Document, Options);
    }

    /// <summary>
    /// Built once from every culture name the runtime knows. The empty invariant name is left out,
    /// and lookup ignores case, so a lowercased key such as "en-us" still matches "en-US".
    /// </summary>
    private static readonly HashSet<string> SupportedLocales = CultureInfo.GetCultures(CultureTypes.AllCultures)
        .Select(culture => culture.Name)
        .Where(name => !string.IsNullOrEmpty(name))
        .ToHashSet(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Property names must be exact camelCase and unknown members fail. Enums must be written as
    /// names, because integer enum values are rejected.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = false,
        UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow,
        WriteIndented = false,
        Converters = { new JsonStringEnumConverter(null, false) }
    };

    /// <summary>
    /// Validates a single global-scope entry with the same common rules as project entries.
    /// </summary>
    public static IReadOnlyList<ProjectGlossaryValidationIssue> ValidateGlobal(ProjectGlossaryEntry item)
    {
        var issues = new List<ProjectGlossaryValidationIssue>();
        // Paths here start at "$"; ValidateGlobalSet rewrites them to point at an element's index.
        if (item.Id == Guid.Empty)
        {
            issues.Add(new ProjectGlossaryValidationIssue("entry_id_required", "$.id"));
        }

        if (item.ScopeKind != ProjectGlossaryScopeKind.Global)
        {
            issues.Add(new ProjectGlossaryValidationIssue("invalid_scope", "$.scopeKind"));
        }

        ValidateCommon(item, "$", issues);
        return issues;
    }

    /// <summary>
    /// Validates complete global catalogs, including the global no-alias-chain rule.
    /// </summary>
    public static IReadOnlyList<ProjectGlossaryValidationIssue> ValidateGlobalSet(
        IReadOnlyList<ProjectGlossaryEntry> entries)
    {
        ArgumentNullException.ThrowIfNull(entries);

        var issues = new List<ProjectGlossaryValidationIssue>();
        if (entries.Count > 1000)
        {
            issues.Add(new ProjectGlossaryValidationIssue("too_many_entries", "$"));
        }

        var ids = new HashSet<Guid>();
        for (int index = 0; index < entries.Count; index++)
        {
            var entry = entries[index];
            string path = $"$[{index}]";
            // Unlike Validate, an empty Guid is added here, so a second entry with an empty id
            // also gets duplicate_entry_id.
            if (!ids.Add(entry.Id))
            {
                issues.Add(new ProjectGlossaryValidationIssue("duplicate_entry_id", path + ".id"));
            }

            foreach (var issue in ValidateGlobal(entry))
            {
                // Rebases each path onto the element. For example, "$.id" at index 3 becomes
                // "$[3].id".
                issues.Add(new ProjectGlossaryValidationIssue(
                    issue.Code,
                    issue.Path.Replace("$", path, StringComparison.Ordinal)));
            }
        }

        // Normalized copies are checked, so alias matches ignore case and extra whitespace.
        ValidateNoAliasChains(entries.Select(Normalize).ToArray(), "$", issues);
        return issues;
    }

    /// <summary>
    /// Null alias and canonical term become empty strings, and blank descriptions become null.
    /// Whitespace inside alias and term collapses, so "  Foo\t bar " becomes "Foo bar".
    /// </summary>
    public static ProjectGlossaryEntry Normalize(ProjectGlossaryEntry item)
    {
        return item with
        {
            Locale = NormalizeLocale(item.Locale),
            Alias = NormalizeDisplayText(item.Alias ?? string.Empty),
            CanonicalTerm = NormalizeDisplayText(item.CanonicalTerm ?? string.Empty),
            Description = string.IsNullOrWhiteSpace(item.Description) ? null : item.Description.Trim().Normalize()
        };
    }

    /// <summary>
    /// Comparison key that ignores case and spacing, for example " Foo  BAR" becomes "foo bar".
    /// </summary>
    public static string NormalizeKey(string value) => NormalizeDisplayText(value ?? string.Empty).ToLowerInvariant();

    private static void ValidateCommon(
        ProjectGlossaryEntry item,
        string path,
        ICollection<ProjectGlossaryValidationIssue> issues)
    {
        if (item.ContentVersion <= 0)
        {
            issues.Add(new ProjectGlossaryValidationIssue("invalid_content_version", path + ".contentVersion"));
        }

        // A value cast from an undefined number in code would reach this check; JSON input cannot,
        // because the converter accepts only enum names.
        if (!Enum.IsDefined(item.Kind))
        {
            issues.Add(new ProjectGlossaryValidationIssue("invalid_kind", path + ".kind"));
        }

        // Both bounds are inclusive, so -100 and 100 are accepted.
        if (item.Priority is < -100 or > 100)
        {
            issues.Add(new ProjectGlossaryValidationIssue("invalid_priority", path + ".priority"));
        }

        if (!IsLocale(item.Locale))
        {
            issues.Add(new ProjectGlossaryValidationIssue("invalid_locale", path + ".locale"));
        }

        ValidateText(item.Alias, true, 160, path + ".alias", issues);
        ValidateText(
            item.CanonicalTerm,
            true,
            240,
            path + ".canonicalTerm",
            issues);
        ValidateText(
            item.Description,
            false,
            1000,
            path + ".description",
            issues);
        // Compared by normalized key, so "Foo Bar" and "foo  bar" count as equal.
        if (NormalizeKey(item.Alias) == NormalizeKey(item.CanonicalTerm))
        {
            issues.Add(new ProjectGlossaryValidationIssue("alias_equals_canonical", path + ".canonicalTerm"));
        }

        // Both timestamps must carry the Utc kind. Every failure is reported at updatedUtc, even
        // when only CreatedUtc is at fault.
        if (item.CreatedUtc.Kind != DateTimeKind.Utc
            || item.UpdatedUtc.Kind != DateTimeKind.Utc
            || item.CreatedUtc > item.UpdatedUtc)
        {
            issues.Add(new ProjectGlossaryValidationIssue("invalid_timestamp", path + ".updatedUtc"));
        }
    }

    private static void ValidateText(
        string? value,
        bool required,
        int maximum,
        string path,
        ICollection<ProjectGlossaryValidationIssue> issues)
    {
        // Length is measured after trimming the ends only; inner runs of whitespace still count
        // toward the maximum.
        string normalized = value?.Trim() ?? string.Empty;
        if (required && normalized.Length == 0)
        {
            issues.Add(new ProjectGlossaryValidationIssue("value_required", path));
        }

        // An empty optional field skips the rest of the checks. An empty required field continues
        // after value_required.
        if (!required && normalized.Length == 0)
        {
            return;
        }

        if (normalized.Length > maximum)
        {
            issues.Add(new ProjectGlossaryValidationIssue("value_too_long", path));
        }

        // Carriage return, line feed and tab are allowed; any other control character is rejected.
        if (normalized.Any(character => char.IsControl(character) && character is not ('\r' or '\n' or '\t')))
        {
            issues.Add(new ProjectGlossaryValidationIssue("control_character", path));
        }

        // Only issues whose path ends in ".content" are kept, re-pointed at this field's path; all
        // other issues from the shared validator are dropped.
        foreach (var contentIssue in AiKnowledgeGuidelineContentValidator.Validate("Glossary", normalized, path))
        {
            if (contentIssue.Path.EndsWith(".content", StringComparison.Ordinal))
            {
                issues.Add(new ProjectGlossaryValidationIssue(contentIssue.Code, path));
            }
        }
    }

    private static void ValidateNoAliasChains(
        IReadOnlyList<ProjectGlossaryEntry> entries,
        string path,
        ICollection<ProjectGlossaryValidationIssue> issues)
    {
        // Null placeholders and inactive entries are ignored both as aliases and as chain
        // candidates.
        var activeAliases = entries
            .Where(item => item is { IsActive: true })
            .Select(item => (Locale: NormalizeLocale(item.Locale), Alias: NormalizeKey(item.Alias)))
            .ToHashSet();
        for (int index = 0; index < entries.Count; index++)
        {
            var item = entries[index];
            if (item is not { IsActive: true })
            {
                continue;
            }

            string canonical = NormalizeKey(item.CanonicalTerm);
            // An active entry is flagged when its canonical term is also an active alias in its
            // own locale or in "*". For example, car→automobile is flagged when automobile→vehicle
            // exists for the same locale. An entry whose locale is "*" is checked only against "*"
            // aliases.
            if (activeAliases.Contains((NormalizeLocale(item.Locale), canonical))
                || activeAliases.Contains(("*", canonical)))
            {
                issues.Add(new ProjectGlossaryValidationIssue(
                    "alias_chain_not_allowed",
                    $"{path}[{index}].canonicalTerm"));
            }
        }
    }

    private static bool IsLocale(string value)
    {
        string normalized = NormalizeLocale(value);
        // A blank locale normalizes to "*" and is accepted as the wildcard.
        if (normalized == "*")
        {
            return true;
        }

        // The length check rejects out-of-range values before the culture lookup.
        if (normalized.Length is < 2 or > 16)
        {
            return false;
        }

        return SupportedLocales.Contains(normalized);
    }

    private static string NormalizeLocale(string value)
    {
        // For example, " en_US " becomes "en-us".
        return string.IsNullOrWhiteSpace(value)
            ? "*"
            : value.Trim().Replace('_', '-').ToLowerInvariant();
    }

    private static string NormalizeDisplayText(string value)
    {
        // Only space, tab, CR and LF split words; other whitespace characters stay in the text.
        // Normalize applies Unicode composed form first.
        return string.Join(
            ' ',
            value.Normalize().Split([' ', '\t', '\r', '\n'], StringSplitOptions.RemoveEmptyEntries |
                                                             StringSplitOptions.TrimEntries));
    }

    private static ProjectGlossaryDecodeResult Invalid(string code, string path)
    {
        return ProjectGlossaryDecodeResult.Invalid(new[] { new ProjectGlossaryValidationIssue(code, path) });
    }
}
