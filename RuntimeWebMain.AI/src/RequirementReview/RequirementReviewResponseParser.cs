/*
 * Checks a model's JSON reply against the requirement review contract in two passes. The first
 * parses it with strict reader options and scans recursively for duplicate property names. The
 * second deserializes it strictly and checks each field for length, enum, range and source-id
 * rules. Every failure surfaces as a RequirementReviewResponseException with a localized
 * contract-invalid message; JSON and unsupported-type errors become its inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RuntimeWebMain.AI.RequirementReview;

public sealed class RequirementReviewResponseParser
{
    /// <summary>
    /// The length is rejected before any parsing work is done.
    /// </summary>
    private const int MaximumJsonCharacters = 64_000;
    private static readonly JsonSerializerOptions Options = CreateOptions();

    /// <summary>
    /// allowedSourceIds is the set that every source id cited in a finding must belong to.
    /// </summary>
    public RequirementReviewModelResult Parse(string json, IReadOnlySet<string> allowedSourceIds)
    {
        ArgumentNullException.ThrowIfNull(allowedSourceIds);
        if (string.IsNullOrWhiteSpace(json) || json.Length > MaximumJsonCharacters) throw Invalid();
        RequirementReviewModelResult result;
        try
        {
            // Comments and trailing commas are refused, and nesting is limited to 16 levels.
            using var document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = false, CommentHandling = JsonCommentHandling.Disallow, MaxDepth = 16 });
            // The serializer does not reject repeated names by itself, so this scan makes
            // {"summary":"a","summary":"b"} fail instead of accepting one of the values.
            EnsureNoDuplicateProperties(document.RootElement);
            // A reply consisting of the literal null deserializes to null and is rejected.
            result = JsonSerializer.Deserialize<RequirementReviewModelResult>(json, Options) ?? throw Invalid();
        }
        catch (RequirementReviewResponseException) { throw; }
        catch (Exception exception) when (exception is JsonException or NotSupportedException) { throw Invalid(exception); }
        Validate(result, allowedSourceIds);
        return result;
    }

    private static void Validate(RequirementReviewModelResult result, IReadOnlySet<string> allowedSourceIds)
    {
        // Zero findings is valid, which matches an empty findings array. More than 20 is rejected.
        if (!string.Equals(result.ContractVersion, "requirement-review/v1", StringComparison.Ordinal) || !ValidText(result.Summary, 2000) || result.Findings is null || result.Findings.Count > 20)
            throw Invalid();
        var findingIds = new HashSet<string>(StringComparer.Ordinal);
        foreach (var finding in result.Findings)
        {
            // Confidence must be finite and within 0 to 1, and requiresHumanDecision must be true.
            // A finding needs 1 to 6 distinct source ids, all from the allowed set, so ["s1","s1"]
            // fails the distinctness count.
            if (finding is null || !ValidIdentifier(finding.FindingId, 80) || !findingIds.Add(finding.FindingId) || !Enum.IsDefined(finding.Category) || !Enum.IsDefined(finding.Severity) || !ValidText(finding.Location, 300) || !ValidText(finding.Fact, 1000) || !ValidText(finding.Interpretation, 1000) || !ValidText(finding.Recommendation, 1500) || !ValidText(finding.SuggestedChange, 4000) || double.IsNaN(finding.Confidence) || double.IsInfinity(finding.Confidence) || finding.Confidence is < 0 or > 1 || !finding.RequiresHumanDecision || finding.SourceIds is null || finding.SourceIds.Count is < 1 or > 6 || finding.SourceIds.Distinct(StringComparer.Ordinal).Count() != finding.SourceIds.Count || finding.SourceIds.Any(sourceId => !allowedSourceIds.Contains(sourceId)))
                throw Invalid();
        }
    }

    private static bool ValidIdentifier(string? value, int maximumLength) => string.IsNullOrWhiteSpace(value) is false && value.Length <= maximumLength && value.All(character => char.IsLetterOrDigit(character) || character is '-' or '_' or '.' or ':');
    /// <summary>
    /// Rejects control characters other than tab, line feed and carriage return.
    /// </summary>
    private static bool ValidText(string? value, int maximumLength) => string.IsNullOrWhiteSpace(value) is false && value.Length <= maximumLength && value.Any(character => char.IsControl(character) && character is not ('\t' or '\n' or '\r')) is false;

    /// <summary>
    /// Recurses through objects and arrays, and each object gets its own name set.
    /// </summary>
    private static void EnsureNoDuplicateProperties(JsonElement element)
    {
        if (element.ValueKind == JsonValueKind.Object)
        {
            var names = new HashSet<string>(StringComparer.Ordinal);
            foreach (var property in element.EnumerateObject())
            {
                if (!names.Add(property.Name)) throw Invalid();
                EnsureNoDuplicateProperties(property.Value);
            }
        }
        else if (element.ValueKind == JsonValueKind.Array)
        {
            foreach (var child in element.EnumerateArray()) EnsureNoDuplicateProperties(child);
        }
    }

    /// <summary>
    /// Property names are case-sensitive and unknown members are refused. Numbers given as strings
    /// fail, so "0.5" is not accepted for confidence. Enums must be camel-case names, because
    /// integer values are disallowed.
    /// </summary>
    private static JsonSerializerOptions CreateOptions() => new()
    {
        PropertyNameCaseInsensitive = false,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow,
        NumberHandling = JsonNumberHandling.Strict,
        MaxDepth = 16,
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, false) }
    };
    private static RequirementReviewResponseException Invalid(Exception? innerException = null) => new(AiRuntimeLocalization.RequirementReviewContractInvalid, innerException);
}
