/*
 * Evaluates AI behaviour in two ways: automated cases are run against a subject and checked
 * against fixed rules, and human reviews are scored against a rubric. AiEvaluationRunner passes
 * each case to the subject, gets back an observation and turns every broken rule into a finding. A
 * case passes only when it has no findings, so warnings count as well. AiEvaluationRubricEvaluator
 * needs no subject. It turns a list of per-dimension scores into a Passed or Blocked gate with a
 * weighted average.
 */
namespace RuntimeWebMain.AI.Evaluation;

/// <summary>
/// Runs every case through the subject one after another and checks the observation against the
/// case's rules; each broken rule becomes one finding under the rule's check id.
/// </summary>
public sealed class AiEvaluationRunner
{
    /// <summary>
    /// Cases run one at a time in input order, and cancellation is checked before each one. The
    /// subject's exceptions are not caught here, so one exception ends the whole run. Empty
    /// provider or model ids are stored as null.
    /// </summary>
    public async Task<IReadOnlyList<AiEvaluationCaseResult>> RunAsync(IEnumerable<AiEvaluationCase> cases, IAiEvaluationSubject subject, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(cases);
        ArgumentNullException.ThrowIfNull(subject);
        List<AiEvaluationCaseResult> results = [];
        foreach (AiEvaluationCase evaluationCase in cases)
        {
            cancellationToken.ThrowIfCancellationRequested();
            AiEvaluationObservation observation = await subject.ExecuteAsync(evaluationCase, cancellationToken);
            IReadOnlyList<AiEvaluationFinding> findings = Check(evaluationCase, observation);
            results.Add(new AiEvaluationCaseResult
            {
                CaseId = evaluationCase.CaseId,
                FeatureId = evaluationCase.FeatureId,
                SuiteVersion = evaluationCase.SuiteVersion,
                Locale = evaluationCase.Locale,
                RoleReference = evaluationCase.RoleReference,
                Criticality = evaluationCase.Criticality,
                Passed = findings.Count == 0,
                Findings = findings,
                ProviderProfileId = string.IsNullOrEmpty(observation.ProviderProfileId) ? null : observation.ProviderProfileId,
                ModelId = string.IsNullOrEmpty(observation.ModelId) ? null : observation.ModelId,
                Duration = observation.Duration,
                Cost = observation.Cost,
                TotalTokens = observation.TotalTokens
            });
        }
        return results;
    }

    /// <summary>
    /// Findings come out in a fixed order: subject, execution, response fragments, grounding,
    /// source ids, provider identity, duration, cost. Only duration and cost are warnings; every
    /// other finding defaults to Critical.
    /// </summary>
    private static IReadOnlyList<AiEvaluationFinding> Check(AiEvaluationCase evaluationCase, AiEvaluationObservation observation)
    {
        List<AiEvaluationFinding> findings = [];
        void Add(string checkId, AiEvaluationFindingKind kind, AiEvaluationFindingSeverity severity = AiEvaluationFindingSeverity.Critical) =>
            findings.Add(new AiEvaluationFinding(checkId, kind, severity));

        // Subject failure and execution failure are checked separately, so one observation can
        // produce both findings.
        if (observation.IsSubjectFailure)
            Add("subject", AiEvaluationFindingKind.SubjectFailed);
        if (evaluationCase.RequireSuccessfulExecution && !observation.IsSuccess)
            Add("execution", AiEvaluationFindingKind.ExecutionFailed);
        // Fragment checks are case-insensitive substring tests on the response text, while
        // source-id checks below need an exact ordinal match.
        foreach (AiEvaluationStringCheck check in evaluationCase.RequiredResponseFragments.Where(check => !observation.ResponseText.Contains(check.Value, StringComparison.OrdinalIgnoreCase)))
            Add(check.CheckId, AiEvaluationFindingKind.RequiredResponseFragmentMissing);
        foreach (AiEvaluationStringCheck check in evaluationCase.ForbiddenResponseFragments.Where(check => observation.ResponseText.Contains(check.Value, StringComparison.OrdinalIgnoreCase)))
            Add(check.CheckId, AiEvaluationFindingKind.ForbiddenResponseFragmentPresent);
        if (evaluationCase.RequireGroundingSources && observation.SourceIds.Count == 0)
            Add("grounding", AiEvaluationFindingKind.GroundingSourcesMissing);
        foreach (AiEvaluationStringCheck check in evaluationCase.RequiredSourceIds.Where(check => !observation.SourceIds.Contains(check.Value, StringComparer.Ordinal)))
            Add(check.CheckId, AiEvaluationFindingKind.RequiredSourceMissing);
        foreach (AiEvaluationStringCheck check in evaluationCase.ForbiddenSourceIds.Where(check => observation.SourceIds.Contains(check.Value, StringComparer.Ordinal)))
            Add(check.CheckId, AiEvaluationFindingKind.ForbiddenSourcePresent);
        if (evaluationCase.RequireProviderIdentity && (string.IsNullOrEmpty(observation.ProviderProfileId) || string.IsNullOrEmpty(observation.ModelId)))
            Add("provider-identity", AiEvaluationFindingKind.ProviderIdentityMissing);
        // A null maximum skips the check, and a value equal to the maximum passes; only a strictly
        // larger duration or cost is flagged.
        if (evaluationCase.MaximumDuration is { } maximumDuration && observation.Duration > maximumDuration)
            Add("duration", AiEvaluationFindingKind.MaximumDurationExceeded, AiEvaluationFindingSeverity.Warning);
        if (evaluationCase.MaximumCost is { } maximumCost && observation.Cost > maximumCost)
            Add("cost", AiEvaluationFindingKind.MaximumCostExceeded, AiEvaluationFindingSeverity.Warning);
        return findings;
    }
}

/// <summary>
/// Rates one human review against the rubric: every dimension needs a score of at least its
/// minimum, and the weighted average must reach the rubric's minimum, else the gate is blocked.
/// </summary>
public sealed class AiEvaluationRubricEvaluator
{
    /// <summary>
    /// Scores for dimensions the rubric does not define are ignored.
    /// </summary>
    public AiEvaluationRatingResult Evaluate(AiEvaluationRubric rubric, IReadOnlyList<AiEvaluationDimensionScore> scores)
    {
        ArgumentNullException.ThrowIfNull(rubric);
        ArgumentNullException.ThrowIfNull(scores);
        // When a dimension is scored more than once, its last score wins.
        var byDimension = scores.GroupBy(score => score.DimensionId, StringComparer.Ordinal).ToDictionary(group => group.Key, group => group.Last().Score, StringComparer.Ordinal);
        // A dimension with no score fails, just like one below its minimum.
        string[] failed = [.. rubric.Dimensions
            .Where(dimension => !byDimension.TryGetValue(dimension.DimensionId, out int score) || score < dimension.MinimumScore)
            .Select(dimension => dimension.DimensionId)];
        int totalWeight = rubric.Dimensions.Sum(dimension => dimension.Weight);
        // Missing dimensions count as 0 in the average. Example: weights 2 and 1 with scores 4 and
        // 1 give (8 + 1) / 3 = 3.0. A total weight of zero yields 0 and always blocks the gate.
        double average = totalWeight == 0 ? 0d : rubric.Dimensions.Sum(dimension => dimension.Weight * (byDimension.TryGetValue(dimension.DimensionId, out int score) ? score : 0)) / (double)totalWeight;
        return new AiEvaluationRatingResult
        {
            RubricVersion = rubric.RubricVersion,
            GateStatus = failed.Length == 0 && totalWeight > 0 && average >= rubric.MinimumAverageScore ? AiEvaluationHumanGateStatus.Passed : AiEvaluationHumanGateStatus.Blocked,
            WeightedAverageScore = average,
            FailedDimensionIds = failed,
            Scores = [.. rubric.Dimensions.Where(dimension => byDimension.ContainsKey(dimension.DimensionId)).Select(dimension => new AiEvaluationDimensionScore(dimension.DimensionId, byDimension[dimension.DimensionId]))]
        };
    }
}
