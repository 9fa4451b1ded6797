/*
 * Turns a model's JSON reply into a TestCaseReviewModelResult only after it passes a fixed chain
 * of checks: a size bound, strict JSON syntax with a depth limit, a recursive duplicate-property
 * scan, strict typed deserialization, and field-level validation against the caller's allowed
 * source ids. Failures surface as a TestCaseReviewResponseException carrying a localized
 * contract-invalid message, with the JSON error attached when one caused it. Serializer options
 * are built once and shared, and the parser keeps no instance state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.TestCaseReview;

/// <summary>Strictly parses and validates model-generated review JSON before it can replace server claims.</summary>
public sealed class TestCaseReviewResponseParser
{
    /// <summary>
    /// Checked on the raw string before parsing, so oversized payloads are rejected without being
    /// read.
    /// </summary>
    private const int MaximumJsonCharacters = 96_000;

    private static readonly JsonSerializerOptions Options = CreateOptions();

    /// <summary>Parses one model JSON payload and enforces every v1 response invariant.</summary>
    public TestCaseReviewModelResult Parse(string json, IReadOnlySet<string> allowedSourceIds)
    {
        System.ArgumentNullException.ThrowIfNull(allowedSourceIds);
        // Blank or oversized input fails with the same contract exception as malformed JSON.
        if (string.IsNullOrWhiteSpace(json) || json.Length > MaximumJsonCharacters) throw Invalid();
        // Only this parser's own exception and JSON or unsupported-type errors become the contract
        // exception; any other exception type propagates unchanged.
        try
        {
            // The document pass rejects trailing commas and comments and caps nesting at 16, and
            // is used only to inspect structure; the typed result comes from a second pass over
            // the same string.
            using var document = JsonDocument.Parse(json, new JsonDocumentOptions
            {
                AllowTrailingCommas = false,
                CommentHandling = JsonCommentHandling.Disallow,
                MaxDepth = 16
            });
            // Any repeated key is refused here, regardless of how deserialization would resolve
            // two values for one property.
            EnsureNoDuplicateProperties(document.RootElement);
            // A literal null payload deserializes to null and counts as invalid.
            var result = JsonSerializer.Deserialize<TestCaseReviewModelResult>(json, Options) ?? throw Invalid();
            Validate(result, allowedSourceIds);
            return result;
        }
        catch (TestCaseReviewResponseException) { throw; }
        catch (Exception x) when (x is JsonException or NotSupportedException) { throw Invalid(x); }
    }

    /// <summary>
    /// Requires the exact contract version, a summary of up to 2,500 characters and at most 20
    /// findings. Every finding needs a unique identifier, defined enum values, bounded non-empty
    /// texts, a finite confidence from 0 to 1, RequiresHumanDecision set, and one to eight distinct
    /// source ids, all allowed.
    /// </summary>
    private static void Validate(TestCaseReviewModelResult result, IReadOnlySet<string> allowedSourceIds)
    {
        if (!string.Equals(result.ContractVersion, "test-case-review/v1", StringComparison.Ordinal) ||
            !ValidText(result.Summary, 2_500) || result.Findings is null || result.Findings.Count > 20)
            throw Invalid();
        var ids = new HashSet<string>(StringComparer.Ordinal);
        foreach (var finding in result.Findings)
        {
            if (finding is null || !ValidIdentifier(finding.FindingId, 80) || !ids.Add(finding.FindingId) ||
                !Enum.IsDefined(finding.Category) || !Enum.IsDefined(finding.Severity) ||
                !ValidText(finding.Location, 500) || !ValidText(finding.Fact, 1_200) ||
                !ValidText(finding.Interpretation, 1_200) || !ValidText(finding.Recommendation, 2_000) ||
                !ValidText(finding.SuggestedChange, 6_000) || double.IsNaN(finding.Confidence) ||
                double.IsInfinity(finding.Confidence) || finding.Confidence is < 0 or > 1 ||
                !finding.RequiresHumanDecision || finding.SourceIds is null || finding.SourceIds.Count is < 1 or > 8 ||
                finding.SourceIds.Distinct(StringComparer.Ordinal).Count() != finding.SourceIds.Count ||
                finding.SourceIds.Any(sourceId => !allowedSourceIds.Contains(sourceId)) ||
                !HasRequiredComparisonSources(finding))
                throw Invalid();
        }
    }

    /// <summary>
    /// Duplicate and staleness findings must also cite the source their marked id derives from. For
    /// example, ["tc:12", "tc:12:duplicate:34"] passes because the prefix "tc:12" is present, while
    /// the marked id alone fails.
    /// </summary>
    private static bool HasRequiredComparisonSources(TestCaseReviewFinding finding)
    {
        string? suffix = finding.Category switch
        {
            TestCaseReviewCategory.DuplicateSimilarity => ":duplicate:",
            TestCaseReviewCategory.Staleness => ":execution-history",
            _ => null
        };
        if (suffix is null) return true;
        // Only the first id containing the marker is checked, and the text after the marker is
        // ignored.
        var subjectSource = finding.SourceIds.FirstOrDefault(sourceId => sourceId.Contains(suffix, StringComparison.Ordinal));
        if (subjectSource is null) return false;
        var suffixIndex = subjectSource.IndexOf(suffix, StringComparison.Ordinal);
        var subjectSourcePrefix = subjectSource[..suffixIndex];
        return finding.SourceIds.Contains(subjectSourcePrefix, StringComparer.Ordinal);
    }

    /// <summary>
    /// Allows only letters, digits, '-', '_', ':' and '.', so spaces or slashes fail.
    /// </summary>
    private static bool ValidIdentifier(string value, int maximumLength) => !string.IsNullOrWhiteSpace(value) &&
        value.Length <= maximumLength && value.All(character => char.IsLetterOrDigit(character) || character is '-' or '_' or ':' or '.');

    /// <summary>
    /// Rejects blank text and any control character other than tab, LF and CR.
    /// </summary>
    private static bool ValidText(string value, int maximumLength) => !string.IsNullOrWhiteSpace(value) &&
        value.Length <= maximumLength && !value.Any(character => char.IsControl(character) &&
        character is not ('\t' or '\n' or '\r'));

    private static void EnsureNoDuplicateProperties(JsonElement element)
    {
        if (element.ValueKind == JsonValueKind.Object)
        {
            var names = new HashSet<string>(StringComparer.Ordinal);
            foreach (var property in element.EnumerateObject())
            {
                // Names compare ordinally, so only exact repeats fail; the check then recurses
                // into each value.
                if (!names.Add(property.Name)) throw Invalid();
                EnsureNoDuplicateProperties(property.Value);
            }
        }
        else if (element.ValueKind == JsonValueKind.Array)
            foreach (var item in element.EnumerateArray()) EnsureNoDuplicateProperties(item);
    }

    /// <summary>
    /// Property names must match the camel-case form exactly, unknown properties are errors,
    /// numbers written as strings are refused, and enums are accepted only as camel-case names, not
    /// integers.
    /// </summary>
    private static JsonSerializerOptions CreateOptions() => new()
    {
        PropertyNameCaseInsensitive = false,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        UnmappedMemberHandling = System.Text.Json.Serialization.JsonUnmappedMemberHandling.Disallow,
        NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.Strict,
        MaxDepth = 16,
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, allowIntegerValues: false) }
    };

    private static TestCaseReviewResponseException Invalid(Exception? innerException = null) => new(AiRuntimeLocalization.TestCaseReviewContractInvalid, innerException);
}
