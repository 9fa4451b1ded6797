/*
 * Turns stored JSON into a checked, normalized test-planning document and turns such a document
 * back into JSON. Decode treats blank input as the empty document. Otherwise it deserializes with
 * strict options and hands the result to Validate, and any parse failure becomes a single
 * invalid_json issue at "$". Validate walks every plan, records each problem with its JSON path,
 * and builds trimmed, sorted or deduplicated copies of the plan's fields. Encode runs the same
 * Validate first, so only the normalized form is ever serialized.
 */
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.TestPlanning;

public sealed class ProjectAiTestPlanningDocumentCodec
{
    /// <summary>
    /// Decode and Encode share these options. Because unknown members are disallowed, an extra JSON
    /// property makes deserialization throw, which is reported as invalid_json.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = false,
        UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow,
        WriteIndented = false,
        Converters = { new JsonStringEnumConverter() }
    };

    public ProjectAiTestPlanningDecodeResult Decode(string? json) =>
        string.IsNullOrWhiteSpace(json)
            ? ProjectAiTestPlanningDecodeResult.Valid(ProjectAiTestPlanningDocument.Empty)
            : DecodeCore(json);

    private ProjectAiTestPlanningDecodeResult DecodeCore(string json)
    {
        try
        {
            return Validate(JsonSerializer.Deserialize<ProjectAiTestPlanningDocument>(json, Options));
        }
        catch (JsonException exception)
        {
            // The full exception goes only to the trace, and the caller gets a generic code at the
            // root path.
            Trace.TraceWarning("AI test-planning JSON decoding failed: {0}", exception);
            return Invalid("invalid_json", "$");
        }
        catch (NotSupportedException exception)
        {
            Trace.TraceWarning("AI test-planning JSON decoding is unsupported: {0}", exception);
            return Invalid("invalid_json", "$");
        }
    }

    /// <summary>
    /// Issues accumulate so the caller sees every problem at once. Only a null document and null
    /// Plans return early, because nothing below can run without them.
    /// </summary>
    public ProjectAiTestPlanningDecodeResult Validate(ProjectAiTestPlanningDocument? document)
    {
        List<ProjectAiTestPlanningValidationIssue> issues = [];
        if (document is null)
        {
            return Invalid("invalid_document", "$");
        }

        if (document.Version != 1) issues.Add(new("unsupported_version", "$.version"));
        // Because the stored revision can be at most long.MaxValue - 1, the checked +1 in the
        // settings store cannot overflow.
        if (document.Revision is < 0 or > long.MaxValue - 1) issues.Add(new("invalid_revision", "$.revision"));
        if (document.Plans is null) return Invalid("plans_required", "$.plans");
        // The count limit does not stop the loop, so each plan is still checked.
        if (document.Plans.Count > 100) issues.Add(new("too_many_plans", "$.plans"));
        HashSet<Guid> ids = [];
        List<ProjectAiTestPlanDraft> plans = new(document.Plans.Count);
        for (var index = 0; index < document.Plans.Count; index++)
        {
            ProjectAiTestPlanDraft? plan = document.Plans[index];
            var path = $"$.plans[{index}]";
            if (plan is null) { issues.Add(new("plan_required", path)); continue; }
            // An empty Guid is never added to ids, so two empty ids give two plan_id_required
            // issues and no duplicate_plan_id.
            if (plan.Id == Guid.Empty) issues.Add(new("plan_id_required", $"{path}.id"));
            else if (!ids.Add(plan.Id)) issues.Add(new("duplicate_plan_id", $"{path}.id"));
            if (plan.ReleaseContextId == Guid.Empty) issues.Add(new("release_context_required", $"{path}.releaseContextId"));
            // Catches numeric enum values, which the string enum converter accepts, when they
            // match no declared member.
            if (!Enum.IsDefined(plan.Status)) issues.Add(new("invalid_status", $"{path}.status"));
            var title = Required(plan.Title, 200, $"{path}.title", issues);
            IReadOnlyList<int> testPlanIds = Ids(plan.TestPlanIds, $"{path}.testPlanIds", issues);
            IReadOnlyList<ProjectAiTestPlanSource> sources = Sources(plan.Sources, $"{path}.sources", issues);
            IReadOnlyList<string> gaps = Gaps(plan.DataGapCodes, $"{path}.dataGapCodes", issues);
            // All three timestamp rules report at the updatedUtc path. Only values whose Kind is
            // Utc pass, and creation may equal but not follow the update.
            if (plan.CreatedUtc.Kind != DateTimeKind.Utc || plan.UpdatedUtc.Kind != DateTimeKind.Utc || plan.CreatedUtc > plan.UpdatedUtc) issues.Add(new("invalid_timestamp", $"{path}.updatedUtc"));
            // Id, status, timestamps and any other members are copied as they are, and only the
            // listed fields take their normalized values.
            plans.Add(plan with
            {
                Title = title,
                TestPlanIds = testPlanIds,
                Goals = Section(plan.Goals, $"{path}.goals", issues),
                InScope = Section(plan.InScope, $"{path}.inScope", issues),
                OutOfScope = Section(plan.OutOfScope, $"{path}.outOfScope", issues),
                TestTypes = Section(plan.TestTypes, $"{path}.testTypes", issues),
                Environments = Section(plan.Environments, $"{path}.environments", issues),
                Risks = Section(plan.Risks, $"{path}.risks", issues),
                Assumptions = Section(plan.Assumptions, $"{path}.assumptions", issues),
                EntryCriteria = Section(plan.EntryCriteria, $"{path}.entryCriteria", issues),
                ExitCriteria = Section(plan.ExitCriteria, $"{path}.exitCriteria", issues),
                Sources = sources,
                DataGapCodes = gaps
            });
        }
        // The rebuilt plan list replaces the original only on success, and a failed result carries
        // no document.
        return issues.Count == 0
            ? ProjectAiTestPlanningDecodeResult.Valid(document with { Plans = plans })
            : ProjectAiTestPlanningDecodeResult.Invalid(issues);
    }

    /// <summary>
    /// Invalid input throws instead of returning issues, so callers that need the issues should
    /// call Validate first.
    /// </summary>
    public string Encode(ProjectAiTestPlanningDocument document)
    {
        ProjectAiTestPlanningDecodeResult result = Validate(document);
        return result.IsValid && result.Document is not null
            ? JsonSerializer.Serialize(result.Document, Options)
            : throw new ArgumentException("The test-planning document is invalid.", nameof(document));
    }

    /// <summary>
    /// Null becomes empty, and the length limit applies after trimming. For example, "  ab  " is
    /// returned as "ab" with length 2 and no issue.
    /// </summary>
    private static string Required(string? value, int maximum, string path, ICollection<ProjectAiTestPlanningValidationIssue> issues)
    {
        var normalized = value?.Trim() ?? string.Empty;
        if (normalized.Length == 0) issues.Add(new("value_required", path));
        if (normalized.Length > maximum) issues.Add(new("value_too_long", path));
        return normalized;
    }

    /// <summary>
    /// Sections are optional, so blank text gives no issue, only over-long text does.
    /// </summary>
    private static string Section(string? value, string path, ICollection<ProjectAiTestPlanningValidationIssue> issues)
    {
        var normalized = value?.Trim() ?? string.Empty;
        if (normalized.Length > 12000) issues.Add(new("section_too_long", path));
        return normalized;
    }

    /// <summary>
    /// Returns the positive ids once each, in ascending order. For example, [5, 3, 5, -1] adds
    /// duplicate_id and invalid_id and returns [3, 5].
    /// </summary>
    private static IReadOnlyList<int> Ids(IReadOnlyList<int>? values, string path, ICollection<ProjectAiTestPlanningValidationIssue> issues)
    {
        if (values is null) { issues.Add(new("ids_required", path)); return []; }
        // The limit counts the raw list, including duplicates and invalid entries.
        if (values.Count > 100) issues.Add(new("too_many_test_plans", path));
        SortedSet<int> unique = [];
        foreach (var value in values) if (value <= 0) issues.Add(new("invalid_id", path)); else if (!unique.Add(value)) issues.Add(new("duplicate_id", path));
        return unique.ToArray();
    }

    /// <summary>
    /// Input order is kept, and a duplicate is reported but still added. Every issue uses the list
    /// path, not the index of the item.
    /// </summary>
    private static IReadOnlyList<ProjectAiTestPlanSource> Sources(IReadOnlyList<ProjectAiTestPlanSource>? values, string path, ICollection<ProjectAiTestPlanningValidationIssue> issues)
    {
        if (values is null) { issues.Add(new("sources_required", path)); return []; }
        if (values.Count > 1000) issues.Add(new("too_many_sources", path));
        List<ProjectAiTestPlanSource> normalized = new(values.Count);
        HashSet<string> seen = new(StringComparer.Ordinal);
        foreach (var source in values)
        {
            // A null source, an undefined kind or a non-UTC time is reported once, and the source
            // is left out of the result.
            if (source is null || !Enum.IsDefined(source.Kind) || source.ObservedUtc.Kind != DateTimeKind.Utc) { issues.Add(new("invalid_source", path)); continue; }
            var reference = Required(source.Reference, 300, path, issues);
            var title = Required(source.Title, 500, path, issues);
            // The key is the kind name plus the trimmed reference, compared case-sensitively. The
            // title plays no part.
            if (!seen.Add($"{source.Kind}:{reference}")) issues.Add(new("duplicate_source", path));
            normalized.Add(source with { Reference = reference, Title = title });
        }
        return normalized;
    }

    /// <summary>
    /// Blank codes are dropped silently. The rest are made distinct by ordinal comparison and
    /// sorted with the default string comparer. For example, [" b", "a", "", "b"] becomes ["a",
    /// "b"] with no issue.
    /// </summary>
    private static IReadOnlyList<string> Gaps(IReadOnlyList<string>? values, string path, ICollection<ProjectAiTestPlanningValidationIssue> issues)
    {
        if (values is null) { issues.Add(new("data_gaps_required", path)); return []; }
        // The limit counts the raw list, so blank and repeated entries count toward 50.
        if (values.Count > 50) issues.Add(new("too_many_data_gaps", path));
        var normalized = values.Select(value => value?.Trim() ?? string.Empty).Where(value => value.Length > 0).Distinct(StringComparer.Ordinal).OrderBy(value => value).ToArray();
        if (normalized.Any(value => value.Length > 100)) issues.Add(new("invalid_data_gap", path));
        return normalized;
    }

    private static ProjectAiTestPlanningDecodeResult Invalid(string code, string path) => ProjectAiTestPlanningDecodeResult.Invalid([new ProjectAiTestPlanningValidationIssue(code, path)]);
}
