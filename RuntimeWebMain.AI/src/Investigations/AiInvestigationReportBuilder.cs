/*
 * Turns an executed knowledge query result into a report with one metric and one localized
 * observation per step. Hypotheses and next checks are chosen by a few rules over those metrics,
 * and GetResultCount decides which number each step contributes.
 */
using System.Globalization;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;

namespace RuntimeWebMain.AI.Investigations;

/// <summary>Builds a typed multi-hop report from the step results and the evidence.</summary>
public sealed class AiInvestigationReportBuilder
{
    public AiInvestigationReport Build(
        ProjectKnowledgeResult result,
        ProjectAiChatEvidenceSet evidence)
    {
        ArgumentNullException.ThrowIfNull(result);
        ArgumentNullException.ThrowIfNull(evidence);
        var metrics = result.Steps.Select(step => new AiInvestigationDerivedMetric(
            step.StepId,
            step.Title,
            GetResultCount(step),
            step.IsTruncated)).ToArray();
        var observations = metrics.Select(metric => string.Format(
            CultureInfo.CurrentCulture,
            AiInvestigationLocalization.StepResultInterpretationFormat,
            metric.Title,
            metric.Value)).ToArray();

        var hypotheses = new List<string>();
        // A total of zero across all steps adds the no-matches hypothesis; the causality
        // hypothesis is always added last.
        if (metrics.Sum(metric => metric.Value) == 0)
        {
            hypotheses.Add(AiInvestigationLocalization.NoMatchesHypothesis);
        }
        if (metrics.Any(metric => metric.IsTruncated))
        {
            hypotheses.Add(AiInvestigationLocalization.TruncatedHypothesis);
        }
        hypotheses.Add(AiInvestigationLocalization.CausalityHypothesis);

        var checks = new List<string>();
        if (metrics.Any(metric => metric.IsTruncated))
        {
            checks.Add(AiInvestigationLocalization.NarrowScopeNextCheck);
        }
        // Comparing scopes is suggested only when there are at least two step results to compare.
        if (metrics.Length > 1)
        {
            checks.Add(AiInvestigationLocalization.CompareScopesNextCheck);
        }
        checks.Add(AiInvestigationLocalization.VerifySourcesNextCheck);

        // Distinct drops repeated texts, which can happen when two resource entries resolve to the
        // same string.
        return new AiInvestigationReport(
            result.GeneratedUtc,
            evidence,
            metrics,
            observations.ToArray(),
            hypotheses.Distinct(StringComparer.Ordinal).ToArray(),
            checks.Distinct(StringComparer.Ordinal).ToArray());
    }

    /// <summary>
    /// Count steps report their total, or 0 when it is null; Group steps sum each row's count;
    /// every other operation reports its number of rows.
    /// </summary>
    public static long GetResultCount(ProjectKnowledgeStepResult step)
    {
        ArgumentNullException.ThrowIfNull(step);
        if (step.Operation == ProjectKnowledgeOperation.Count)
        {
            return step.TotalCount ?? 0;
        }
        if (step.Operation != ProjectKnowledgeOperation.Group)
        {
            return step.Rows.Count;
        }

        long total = 0;
        foreach (var row in step.Rows)
        {
            if (!row.Values.TryGetValue(
                    "count",
                    out var text)
                || !long.TryParse(
                    text,
                    NumberStyles.Integer,
                    CultureInfo.InvariantCulture,
                    out var value))
            {
                // If any group row lacks a parsable "count" value, the step falls back to its row
                // count, so rows with counts "3" and "x" give 2, not 3.
                return step.Rows.Count;
            }
            total += value;
        }
        return total;
    }
}
