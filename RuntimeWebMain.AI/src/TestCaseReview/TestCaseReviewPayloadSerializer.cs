/*
 * Turns a review input into the JSON text sent as the user message. The test case and its sources
 * are wrapped in a fixed envelope tagged test-case-review/v1.
 */
using System.Text.Json;

namespace RuntimeWebMain.AI.TestCaseReview;

/// <summary>
/// Serializes context as non-executable, camel-cased data.
/// </summary>
public static class TestCaseReviewPayloadSerializer
{
    private static readonly JsonSerializerOptions PayloadOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    public static string Serialize(TestCaseReviewInput input)
    {
        ArgumentNullException.ThrowIfNull(input);

        // ProjectReference and Sensitivity are omitted from the payload. The request factory also
        // serializes through here to measure its size limit, so any field added here counts toward
        // that limit.
        var payload = new
        {
            contractVersion = "test-case-review/v1",
            outputLanguage = input.OutputLanguage,
            focus = input.Focus,
            isContextTruncated = input.IsContextTruncated,
            testCase = new
            {
                reference = input.TestCaseReference,
                objectVersion = input.ObjectVersion,
                title = input.Title,
                primarySourceId = input.PrimarySourceId
            },
            sources = input.Sources.Select(source => new
            {
                sourceId = source.SourceId,
                displayName = source.DisplayName,
                sourceKind = source.SourceKind,
                objectReference = source.ObjectReference,
                content = source.Content,
                isTruncated = source.IsTruncated
            })
        };

        // Uses the default encoder, which escapes non-ASCII characters, so text such as German
        // umlauts makes the output longer.
        return JsonSerializer.Serialize(payload, PayloadOptions);
    }
}
