/*
 * Reads the model's JSON answer into a query plan. The envelope must be either a lone "plan"
 * property, or a null plan with a string "unmappedPhrase" beside it. The one-argument Parse reads
 * the phrase leniently first, then runs the strict overload with that phrase as the question. A
 * phrase therefore survives only if it contains itself, which leaves just its length and character
 * checks. The strict overload caps size and nesting depth, rejects comments and trailing commas,
 * and hands an object plan to ProjectKnowledgePlanJsonParser.
 */
using System.Text.Json;

namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>The model's envelope: a plan, or none and the phrase it could not map.</summary>
public sealed record SemanticPlanWire(ProjectKnowledgeQueryPlan? Plan, string? UnmappedPhrase);

public sealed class ProjectKnowledgeSemanticPlanJsonParser
{
    private const int MaxSemanticPlanCharacters = 32000;
    private const int MaxJsonDepth = 17;
    private const int MaxClarificationPhraseCharacters = 120;

    private readonly ProjectKnowledgePlanJsonParser planParser;

    public ProjectKnowledgeSemanticPlanJsonParser(ProjectKnowledgePlanJsonParser planParser)
    {
        this.planParser = planParser;
    }

    /// <summary>
    /// The envelope as the model wrote it: its plan, or no plan and the phrase of the question it could not map. With
    /// no question at hand, the phrase is checked against itself: its length and characters.
    /// </summary>
    public SemanticPlanWire Parse(string json)
    {
        string? phrase = null;
        try
        {
            // Oversized input is swapped for an empty object so this pre-read does no work on it;
            // the strict parse below then throws the too-large error.
            using var document = JsonDocument.Parse(json.Length <= MaxSemanticPlanCharacters ? json : "{}");
            if (document.RootElement.ValueKind == JsonValueKind.Object &&
                document.RootElement.TryGetProperty("unmappedPhrase", out var value) && value.ValueKind == JsonValueKind.String)
                phrase = value.GetString();
        }
        catch (JsonException)
        {
            // The parse below reports it.
        }

        // A missing phrase becomes the empty string, which fails the length check, so no phrase
        // comes back.
        return new(Parse(json, phrase ?? "", out var unmappedPhrase), unmappedPhrase);
    }

    public ProjectKnowledgeQueryPlan? Parse(
        string json,
        string? question,
        out string? unmappedPhrase)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(json);
        unmappedPhrase = null;
        if (json.Length > MaxSemanticPlanCharacters)
        {
            throw new ProjectKnowledgeQueryException(
                AiRuntimeLocalization.ProjectKnowledgeSemanticPlanTooLarge);
        }

        try
        {
            using var document = JsonDocument.Parse(json, new JsonDocumentOptions
            {
                AllowTrailingCommas = false,
                CommentHandling = JsonCommentHandling.Disallow,
                MaxDepth = MaxJsonDepth
            });
            var root = document.RootElement;
            if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("plan", out var plan))
            {
                throw InvalidEnvelope();
            }

            // A second property is allowed only as a null plan with a string unmappedPhrase, and
            // only when a question was given.
            if (root.EnumerateObject().Count() != 1)
            {
                if (question is null ||
                    plan.ValueKind != JsonValueKind.Null ||
                    root.EnumerateObject().Count() != 2 ||
                    !root.TryGetProperty("unmappedPhrase", out var phrase) ||
                    phrase.ValueKind != JsonValueKind.String)
                {
                    throw InvalidEnvelope();
                }

                var phraseText = GetClarificationText(phrase);
                // For example, with the question "failures by tester Kim", the phrase "tester Kim"
                // is kept. A phrase not found verbatim (ordinal and case-sensitive), longer than
                // 120 characters, blank or holding control characters is dropped. The null plan is
                // returned either way.
                if (phraseText is { Length: > 0 and <= MaxClarificationPhraseCharacters } &&
                    !string.IsNullOrWhiteSpace(phraseText) &&
                    !phraseText.Any(char.IsControl) &&
                    question.Contains(phraseText, StringComparison.Ordinal))
                {
                    unmappedPhrase = phraseText;
                }

                return null;
            }

            // A plan that is a string, number or array is rejected; null means the model mapped
            // nothing.
            return plan.ValueKind switch
            {
                JsonValueKind.Object => planParser.Parse(plan.GetRawText()),
                JsonValueKind.Null => null,
                _ => throw InvalidEnvelope()
            };
        }
        catch (JsonException exception)
        {
            throw new ProjectKnowledgeQueryException(
                AiRuntimeLocalization.ProjectKnowledgeSemanticPlanInvalidJson,
                exception);
        }
    }

    /// <summary>
    /// Turns an InvalidOperationException from GetString into the same invalid-JSON error as a
    /// parse failure.
    /// </summary>
    private static string? GetClarificationText(JsonElement phrase)
    {
        try
        {
            return phrase.GetString();
        }
        catch (InvalidOperationException exception)
        {
            throw new ProjectKnowledgeQueryException(
                AiRuntimeLocalization.ProjectKnowledgeSemanticPlanInvalidJson,
                exception);
        }
    }

    private static ProjectKnowledgeQueryException InvalidEnvelope() =>
        new(AiRuntimeLocalization.ProjectKnowledgeSemanticPlanInvalidEnvelope);
}
