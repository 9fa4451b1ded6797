/*
 * Holds the JSON Schema for a requirement-quality response as one raw string literal. It describes
 * an object with contractVersion, summary and a findings array. Every listed property is required
 * and additionalProperties is false at both levels, so a response with a missing or extra field
 * fails validation.
 */
namespace RuntimeWebMain.AI.RequirementReview;

/// <summary>Exact closed-set schema delivered to the provider.</summary>
internal static class RequirementReviewJsonSchema
{
    /// <summary>
    /// The category and severity enum strings are camelCase forms of the RequirementReviewCategory
    /// and RequirementReviewSeverity members, listed in the same order as their numeric values.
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
          "category": { "type": "string", "enum": ["clarity", "acceptanceCriteria", "preconditions", "actorsAndRights", "errorHandling", "edgeCase", "testability", "consistency", "traceability"] },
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
