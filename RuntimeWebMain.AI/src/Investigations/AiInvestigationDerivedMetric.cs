/*
 * Carries one step's title and computed count into the investigation report.
 */
namespace RuntimeWebMain.AI.Investigations;

public sealed record AiInvestigationDerivedMetric(string StepId, string Title, long Value, bool IsTruncated);
