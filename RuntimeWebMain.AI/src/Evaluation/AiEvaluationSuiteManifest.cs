/*
 * Records for an AI evaluation suite: a suite holds cases and one rubric, the rubric holds
 * weighted dimensions with minimum scores, and a rating result holds per-dimension scores with a
 * gate status and weighted average. They hold data only, and every property is init-only. Unset
 * strings default to empty, and unset lists default to empty arrays, never null.
 */
using System;
using System.Collections.Generic;

namespace RuntimeWebMain.AI.Evaluation;

public sealed record AiEvaluationSuiteManifest
{
	public string ManifestVersion { get; init; } = string.Empty;
	public string SuiteId { get; init; } = string.Empty;
	public string SuiteVersion { get; init; } = string.Empty;
	public string FeatureId { get; init; } = string.Empty;
	public IReadOnlyList<AiEvaluationCaseManifest> Cases { get; init; } = Array.Empty<AiEvaluationCaseManifest>();
	/// <summary>
	/// Each suite starts with its own rubric instance, so its defaults apply when no rubric is
	/// given.
	/// </summary>
	public AiEvaluationRubric Rubric { get; init; } = new();
}

public sealed record AiEvaluationCaseManifest
{
	public string CaseId { get; init; } = string.Empty;
	public string Locale { get; init; } = string.Empty;
	public string RoleReference { get; init; } = string.Empty;
	public AiEvaluationCaseCriticality Criticality { get; init; } = AiEvaluationCaseCriticality.Standard;
	public IReadOnlyList<string> CoverageTags { get; init; } = Array.Empty<string>();
	public IReadOnlyList<string> CheckIds { get; init; } = Array.Empty<string>();
}

public sealed record AiEvaluationRubric
{
	public string RubricVersion { get; init; } = string.Empty;
	/// <summary>
	/// An average of 4.0 is the default threshold when a rubric leaves it unset.
	/// </summary>
	public double MinimumAverageScore { get; init; } = 4.0d;
	public IReadOnlyList<AiEvaluationRubricDimension> Dimensions { get; init; } = Array.Empty<AiEvaluationRubricDimension>();
}

public sealed record AiEvaluationRubricDimension
{
	public string DimensionId { get; init; } = string.Empty;
	/// <summary>
	/// An unset dimension gets weight 1 and minimum score 3.
	/// </summary>
	public int Weight { get; init; } = 1;
	public int MinimumScore { get; init; } = 3;
}

/// <summary>
/// As a positional record, two scores are equal when both the dimension id and the score match.
/// </summary>
public sealed record AiEvaluationDimensionScore(string DimensionId, int Score);

public sealed record AiEvaluationRatingResult
{
	public string RubricVersion { get; init; } = string.Empty;
	public AiEvaluationHumanGateStatus GateStatus { get; init; }
	public double WeightedAverageScore { get; init; }
	public IReadOnlyList<string> FailedDimensionIds { get; init; } = Array.Empty<string>();
	public IReadOnlyList<AiEvaluationDimensionScore> Scores { get; init; } = Array.Empty<AiEvaluationDimensionScore>();
}
