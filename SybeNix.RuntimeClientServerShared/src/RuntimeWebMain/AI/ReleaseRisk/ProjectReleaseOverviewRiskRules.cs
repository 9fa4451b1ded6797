/*
 * Turns a release overview's counts and gap codes into a risk level with an ordered list of coded
 * reasons. AnalyzeOverview checks for nulls, lets ValidateOverview reject inconsistent counts,
 * then appends reasons in a fixed order through a local Add that skips non-positive counts.
 * Failures or regressions make the level Blocking; an empty scope, no sources, unknown scope or a
 * PartialReferenceScope gap make it NeedsAttention; any other warning reason gives Warning, and
 * otherwise Clear.
 */
using System.Collections.Generic;

namespace RuntimeWebMain.AI.ReleaseRisk;

public static class ProjectReleaseOverviewRiskRules
{
    /// <summary>
    /// Gap codes reported under their own names; codes outside this set, apart from three handled
    /// separately, are counted together as UnknownEvidenceGap.
    /// </summary>
    private static readonly HashSet<string> OverviewEvidenceGapCodes = new(StringComparer.Ordinal)
    {
        "ContextPlanNotSelected", "PartialReferenceScope", "HistoricalEvidenceMissing",
        "HistoricalTextUnavailable", "CurrentSourceIncomplete", "AmbiguousIdentity", "MissingCoverage",
        "QuickRowEvidenceMissing", "HistoricalPrerequisiteEvidenceMissing"
    };

    public static ProjectReleaseOverviewRiskAssessment AnalyzeOverview(ProjectReleaseOverviewRiskInput input)
    {
        ArgumentNullException.ThrowIfNull(input); ArgumentNullException.ThrowIfNull(input.Counts);
        ArgumentNullException.ThrowIfNull(input.GapCodes); ArgumentNullException.ThrowIfNull(input.ComparisonGapCodes);
        ValidateOverview(input);
        var counts = input.Counts;
        var reasons = new List<ProjectReleaseOverviewRiskReason>(); var hasWarning = false;
        // Passing warning as false lets a reason be listed without raising the level to Warning.
        void Add(string code, int count, bool warning = true)
        { if (count <= 0) return; reasons.Add(new(code, count)); hasWarning |= warning; }

        Add("Failures", Math.Max(counts.Failure, input.RecordedFailureCount));
        Add("Regressions", input.RegressionCount);
        // Taken right after the failure and regression reasons, so it is true only when one of
        // those counts is positive.
        var definiteBlocking = reasons.Count > 0;
        // EmptyScope and NoSources bypass Add with count 0, so they set no warning and raise the
        // level only through uncertain.
        if (counts.Expected == 0) reasons.Add(new("EmptyScope", 0));
        if (input.SourceCount == 0) reasons.Add(new("NoSources", 0));
        Add("UnknownScope", input.UnknownScopeCount);
        var uncertain = counts.Expected == 0 || input.SourceCount == 0 || input.UnknownScopeCount > 0 ||
            input.GapCodes.Contains("PartialReferenceScope", StringComparer.Ordinal);
        Add("PartialResults", counts.Partially); Add("OtherResults", counts.OtherExecuted);
        Add("MissingTests", counts.Missing); Add("UntestedTests", counts.Untested);
        Add("MissingEvidence", counts.MissingEvidence);
        Add("PrerequisiteEvidenceMissing", counts.PrerequisiteEvidenceMissing);
        // Takes the larger of the two sources, not their sum: 2 incomplete runs and 3
        // RunNotCompleted codes give 3; OutsideScope below works the same way.
        Add("RunNotCompleted", Math.Max(input.IncompleteRunCount, input.GapCodes.Count(code => code == "RunNotCompleted")));
        Add("OutsideScope", Math.Max(counts.OutsideScope, input.GapCodes.Count(code => code == "ExecutionOutsideExpectedScope")));
        Add("NotComparable", input.NotComparableCount);
        // Ordinal grouping and sorting make reason order independent of gap code order.
        foreach (var group in input.GapCodes.GroupBy(code => code, StringComparer.Ordinal).OrderBy(g => g.Key, StringComparer.Ordinal))
        {
            if (group.Key is "RunNotCompleted" or "ExecutionOutsideExpectedScope") continue;
            if (group.Key == "CurrentTemplateScope") Add(group.Key, group.Count(), false);
            else if (OverviewEvidenceGapCodes.Contains(group.Key)) Add(group.Key, group.Count());
        }
        Add("UnknownEvidenceGap", input.GapCodes.Count(code => code is not ("CurrentTemplateScope" or "RunNotCompleted" or "ExecutionOutsideExpectedScope") && !OverviewEvidenceGapCodes.Contains(code)));
        Add("ComparisonEvidenceGaps", input.ComparisonGapCodes.Count(code => code != "CurrentTemplateScope"));
        // Checked in precedence order: one failure with an empty scope is still Blocking, and gap
        // codes that are only CurrentTemplateScope still give Clear.
        var level = definiteBlocking ? ProjectReleaseRiskLevel.Blocking
            : uncertain ? ProjectReleaseRiskLevel.NeedsAttention
            : hasWarning ? ProjectReleaseRiskLevel.Warning : ProjectReleaseRiskLevel.Clear;
        // When Clear, the validated sums force Success to equal Expected, which is positive.
        if (level == ProjectReleaseRiskLevel.Clear) reasons.Add(new("CompleteSuccess", counts.Success));
        return new(1, level, input.CapturedUtc, Array.AsReadOnly(reasons.ToArray()));
    }

    /// <summary>
    /// Throws ArgumentException for a non-UTC capture time, any negative count, count sums that
    /// disagree, per-source counts above SourceCount, recorded failures above Expected, or blank
    /// gap codes. The sums are taken as long so large counts cannot overflow; for example Expected
    /// 10 must equal Executed 7 plus Missing 2 plus Untested 1, and those 7 must split across
    /// Success, Failure, Partially and OtherExecuted. OutsideScope is in neither sum.
    /// </summary>
    private static void ValidateOverview(ProjectReleaseOverviewRiskInput input)
    {
        var counts = input.Counts;
        if (input.CapturedUtc.Kind != DateTimeKind.Utc ||
            new[] { counts.Expected, counts.Executed, counts.Success, counts.Failure, counts.Partially,
                counts.OtherExecuted, counts.Missing, counts.Untested, counts.MissingEvidence,
                counts.PrerequisiteEvidenceMissing, counts.OutsideScope, input.SourceCount,
                input.IncompleteRunCount, input.UnknownScopeCount, input.RecordedFailureCount,
                input.RegressionCount, input.NotComparableCount }.Any(n => n < 0) ||
            (long)counts.Success + counts.Failure + counts.Partially + counts.OtherExecuted != counts.Executed ||
            (long)counts.Executed + counts.Missing + counts.Untested + counts.MissingEvidence +
                counts.PrerequisiteEvidenceMissing != counts.Expected ||
            input.IncompleteRunCount > input.SourceCount || input.UnknownScopeCount > input.SourceCount ||
            input.RecordedFailureCount > counts.Expected ||
            input.GapCodes.Any(string.IsNullOrWhiteSpace) || input.ComparisonGapCodes.Any(string.IsNullOrWhiteSpace))
            throw new ArgumentException("Release overview assessment requires consistent counts, sources and UTC capture time.", nameof(input));
    }
}
