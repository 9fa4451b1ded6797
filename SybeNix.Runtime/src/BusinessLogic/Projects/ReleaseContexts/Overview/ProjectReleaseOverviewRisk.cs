/*
 * Turns a version-1 release overview report into a risk assessment. It flattens the report into a
 * rule input and lets the overview rules choose a level and reasons. When the report carries an
 * evidence assessment, it merges that into the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RuntimeWebMain.AI.ReleaseRisk;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;
/// <summary>
/// Only version 1 reports are accepted; any other version throws with code "InvalidSelection".
/// </summary>
public static class ProjectReleaseOverviewRisk{public static ProjectReleaseOverviewRiskAssessment AssessOverview(ProjectReleaseOverviewReport report){ArgumentNullException.ThrowIfNull(report);if(report.Version!=1)throw new ProjectReleaseComparisonException("InvalidSelection");
// A failed expected test counts once per run, case and variant, so duplicate findings do not
// inflate it. Without a comparison, the regressed and not-comparable counts are 0 and its gap list
// is empty.
var c=report.Counts;var input=new ProjectReleaseOverviewRiskInput(report.CapturedUtc,new ProjectReleaseOverviewRiskCounts(c.Expected,c.Executed,c.Success,c.Failure,c.Partially,c.OtherExecuted,c.Missing,c.Untested,c.MissingEvidence,c.PrerequisiteEvidenceMissing,c.OutsideScope),report.Sources.Count,report.Sources.Count(source=>!source.RunCompleted),report.Sources.Count(source=>!Enum.IsDefined(source.ScopeSource)||source.ScopeSource==ProjectReleaseScopeSource.Unknown),report.Findings.Where(finding=>finding.IsExpected&&finding.Mode==TestResultMode.Failure).Select(finding=>(finding.TestRunId,finding.PlannedTestCaseId,finding.PlannedVariantId)).Distinct().Count(),report.Comparison?.Counts.Regressed??0,report.Comparison?.Counts.NotComparable??0,report.Gaps.Distinct().Select(gap=>gap.Code).ToArray(),report.Comparison?.Gaps.Distinct().Select(gap=>gap.Code).ToArray()??Array.Empty<string>());
var assessment=ProjectReleaseOverviewRiskRules.AnalyzeOverview(input);
// Blocked evidence forces Blocking, and Warning evidence turns Review into Warning; otherwise the
// rule level stays. "CompleteSuccess" is kept only when evidence is Clear, evidence reasons are
// appended, and RuleVersion becomes 2.
if(report.EvidenceAssessment is not {} evidence)return assessment;var level=evidence.Level==ProjectReleaseEvidenceLevel.Blocked?ProjectReleaseRiskLevel.Blocking:evidence.Level==ProjectReleaseEvidenceLevel.Warning&&assessment.Level==ProjectReleaseRiskLevel.Review?ProjectReleaseRiskLevel.Warning:assessment.Level;var reasons=assessment.Reasons.Where(reason=>reason.Code!="CompleteSuccess"||evidence.Level==ProjectReleaseEvidenceLevel.Clear).Concat(evidence.Reasons.Select(reason=>new ProjectReleaseOverviewRiskReason(reason.Code,reason.Count))).ToArray();return assessment with{RuleVersion=2,Level=level,Reasons=Array.AsReadOnly(reasons)};}
}
