/*
 * Turns the model's raw JSON answer into a RequirementTestGenerationModelResult and throws
 * RequirementTestGenerationResponseException for anything outside the contract. Parse first checks
 * its arguments and the length. It then parses once into a JsonDocument to reject repeated
 * property names and deserializes with strict options. Finally, Validate checks the summary and
 * every candidate. The caller supplies the allowed ids and the primary id, so citations are
 * checked against the sources that were actually sent.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
namespace RuntimeWebMain.AI.TestCaseGeneration;
/// <summary>
/// Parst die serverseitig angeforderte Testfall-Entwurfsmenge mit zwingender Evidenz.
/// </summary>
public sealed class RequirementTestGenerationResponseParser
{
    /// <summary>
    /// Limit on the raw response length, checked before any parsing.
    /// </summary>
    private const int MaximumJsonCharacters = 128_000;
    private static readonly JsonSerializerOptions Options = CreateOptions();

    /// <summary>
    /// Validiert die modellierte Antwort fail-closed gegen freigegebene Quell-IDs.
    /// </summary>
    public RequirementTestGenerationModelResult Parse(
        string json,
        IReadOnlySet<string> allowedSourceIds,
        string primarySourceId)
    {
        ArgumentNullException.ThrowIfNull(allowedSourceIds);
        ArgumentException.ThrowIfNullOrWhiteSpace(primarySourceId);

        // A primary id missing from the allowed set makes every answer invalid, since each
        // candidate must cite it.
        if (!allowedSourceIds.Contains(primarySourceId) || string.IsNullOrWhiteSpace(json)
            || json.Length > MaximumJsonCharacters)
        {
            throw Invalid();
        }

        RequirementTestGenerationModelResult result;
        try
        {
            // This document is used only for structural checks: no trailing commas, no comments,
            // and nesting depth at most 20.
            using var document = JsonDocument.Parse(
                json,
                new JsonDocumentOptions
                {
                    AllowTrailingCommas = false,
                    CommentHandling = JsonCommentHandling.Disallow,
                    MaxDepth = 20
                });
            // Rejects any object that repeats a property name, at any depth, before
            // deserialization starts.
            EnsureNoDuplicateProperties(document.RootElement);
            // Deserializes the same string a second time. A JSON null root yields null, which is
            // reported as invalid.
            result = JsonSerializer.Deserialize<RequirementTestGenerationModelResult>(
                json,
                Options) ?? throw Invalid();
        }
        catch (RequirementTestGenerationResponseException)
        {
            // Lets contract exceptions raised inside the try pass through unchanged.
            throw;
        }
        catch (Exception exception) when (exception is JsonException or NotSupportedException)
        {
            // Malformed JSON, unknown members and type or depth violations are wrapped, keeping
            // the original as the inner exception.
            throw Invalid(exception);
        }

        Validate(result, allowedSourceIds, primarySourceId);
        return result;
    }

    private static void Validate(
        RequirementTestGenerationModelResult result,
        IReadOnlySet<string> allowedSourceIds,
        string primarySourceId)
    {
        // The contract version must match exactly, and the summary must be plain text of at most
        // 2000 characters.
        if (result.ContractVersion != "requirement-test-generation/v1"
            || !ValidPlainText(result.Summary, 2000) || result.Candidates is null
            || !ValidCandidateCount(result.Candidates.Count))
        {
            throw Invalid();
        }

        var candidateIds = new HashSet<string>(StringComparer.Ordinal);
        foreach (var candidate in result.Candidates)
        {
            // A candidate fails on the first broken rule. The rules cover a unique id, a defined
            // type, text limits, at most 10 preconditions, 1 to 20 steps, and a finite confidence
            // between 0 and 1. They also require requiresHumanDecision to be true and 1 to 6
            // distinct, allowed source ids that include the primary id. For example, ["req","req"]
            // fails the distinct count.
            if (candidate is null || !ValidIdentifier(candidate.CandidateId, 80)
                || !candidateIds.Add(candidate.CandidateId)
                || !Enum.IsDefined(candidate.Type) || !ValidPlainText(candidate.Title, 300)
                || !ValidPlainText(candidate.Rationale, 1500)
                || !ValidPlainText(candidate.Description, 2000)
                || candidate.Preconditions is null || candidate.Preconditions.Count > 10
                || candidate.Preconditions.Any(value => !ValidPlainText(value, 500))
                || candidate.Steps is null || candidate.Steps.Count is < 1 or > 20
                || candidate.Steps.Any(step => step is null
                    || !ValidPlainText(step.Action, 1000)
                    || !ValidPlainText(step.ExpectedResult, 1000))
                || double.IsNaN(candidate.Confidence) || double.IsInfinity(candidate.Confidence)
                || candidate.Confidence is < 0 or > 1 || !candidate.RequiresHumanDecision
                || candidate.SourceIds is null || candidate.SourceIds.Count is < 1 or > 6
                || candidate.SourceIds.Distinct(StringComparer.Ordinal).Count()
                    != candidate.SourceIds.Count
                || !candidate.SourceIds.Contains(primarySourceId, StringComparer.Ordinal)
                || candidate.SourceIds.Any(sourceId => !allowedSourceIds.Contains(sourceId)))
            {
                throw Invalid();
            }
        }
    }

    /// <summary>
    /// Zero is accepted for the insufficient-evidence case; otherwise 2 to 10 are required. The
    /// count is not compared with the count that was requested.
    /// </summary>
    private static bool ValidCandidateCount(int count) =>
        count == 0 || count is >= 2 and <= 10;

    /// <summary>
    /// Unlike the request factory's identifier check, this one disallows '/' and bounds the length.
    /// </summary>
    private static bool ValidIdentifier(string? value, int maximumLength) =>
        !string.IsNullOrWhiteSpace(value) && value.Length <= maximumLength
        && value.All(character => char.IsLetterOrDigit(character)
            || character is '-' or '_' or '.' or ':');

    /// <summary>
    /// Rejects blank text, over-long text, control characters other than newline, carriage return
    /// and tab, and anything that ContainsMarkup flags.
    /// </summary>
    private static bool ValidPlainText(string? value, int maximumLength) =>
        !string.IsNullOrWhiteSpace(value) && value.Length <= maximumLength
        && !value.Any(character => char.IsControl(character)
            && character is not '\n' and not '\r' and not '\t')
        && !ContainsMarkup(value);

    /// <summary>
    /// Flags a '&lt;' followed by a letter, '!' or '/' with a '&gt;' somewhere later. For example,
    /// "a &lt; b &gt; c" passes because a space follows '&lt;', while "x&lt;y&gt;" is flagged. The
    /// loop ends two characters early because a '&lt;' there leaves no room for both a second
    /// character and a '&gt;'.
    /// </summary>
    private static bool ContainsMarkup(string value)
    {
        for (var index = 0; index < value.Length - 2; index++)
        {
            if (value[index] != '<')
            {
                continue;
            }

            var next = value[index + 1];
            if ((char.IsLetter(next) || next is '!' or '/') && value.IndexOf('>', index + 2) >= 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Compares names ordinally, so "title" and "Title" count as different names. The
    /// case-sensitive deserializer then rejects the unknown one.
    /// </summary>
    private static void EnsureNoDuplicateProperties(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                var properties = new HashSet<string>(StringComparer.Ordinal);
                foreach (var property in element.EnumerateObject())
                {
                    if (!properties.Add(property.Name))
                    {
                        throw Invalid();
                    }
                    EnsureNoDuplicateProperties(property.Value);
                }
                break;
            case JsonValueKind.Array:
                foreach (var item in element.EnumerateArray())
                {
                    EnsureNoDuplicateProperties(item);
                }
                break;
        }
    }

    /// <summary>
    /// Names are case-sensitive camel-case, unknown members are rejected, and numbers must be JSON
    /// numbers. Enums are accepted only as camel-case names, since the false argument disallows
    /// integer values.
    /// </summary>
    private static JsonSerializerOptions CreateOptions() => new()
    {
        PropertyNameCaseInsensitive = false,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow,
        NumberHandling = JsonNumberHandling.Strict,
        MaxDepth = 20,
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, false) }
    };

    /// <summary>
    /// Every failure carries the same localized message, so callers cannot tell which rule failed.
    /// </summary>
    private static RequirementTestGenerationResponseException Invalid(
        Exception? innerException = null) =>
        new(AiRuntimeLocalization.TestGenerationContractInvalid, innerException);
}
