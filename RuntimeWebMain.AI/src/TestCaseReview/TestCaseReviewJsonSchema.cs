/*
 * Holds the JSON Schema for a test case quality response as one raw string literal. Its shape
 * matches the requirement schema field for field, with every property required and no additional
 * properties allowed. Only the category enum differs.
 */
namespace RuntimeWebMain.AI.TestCaseReview;

/// <summary>Exact closed-set schema delivered to the provider.</summary>
internal static class TestCaseReviewJsonSchema
{
    /// <summary>
    /// The fifteen category strings are camelCase forms of the TestCaseReviewCategory members in
    /// member order, so adding a category means changing both the enum and this list. The schema
    /// types confidence only as a number and gives no range.
    /// </summary>
    public const string Value = """
{
  "type": "object",
  "additionalProperties": false,
  "required": ["contractVersion", "summary", "findings"],
  "properties": {
    "contractVersion": { "type": "string" },
    "summary": { "type": "string" },
    "findings": {
      "type": "array",
      "items": {
        "type": "object",
        "additionalProperties": false,
        "required": ["findingId", "category", "severity", "location", "fact", "interpretation", "recommendation", "suggestedChange", "confidence", "sourceIds", "requiresHumanDecision"],
        "properties": {
          "findingId": { "type": "string" },
          "category": { "type": "string", "enum": ["clarity", "preconditions", "steps", "expectedResults", "testData", "edgeCase", "variantCoverage", "traceability", "dependencies", "maintainability", "duplicateSimilarity", "staleness", "regressionSuitability", "reuse", "automationReadiness"] },
          "severity": { "type": "string", "enum": ["info", "low", "medium", "high"] },
          "location": { "type": "string" },
          "fact": { "type": "string" },
          "interpretation": { "type": "string" },
          "recommendation": { "type": "string" },
          "suggestedChange": { "type": "string" },
          "confidence": { "type": "number" },
          "sourceIds": { "type": "array", "items": { "type": "string" } },
          "requiresHumanDecision": { "type": "boolean" }
        }
      }
    }
  }
}
""";
}
