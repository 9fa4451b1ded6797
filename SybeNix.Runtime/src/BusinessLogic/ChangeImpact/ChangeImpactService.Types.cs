/*
 * Immutable records describe a change impact report: one source, an array of affected rows, and
 * paging values Skip, Take and HasMore, while ChangeImpactException carries a string code.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.ChangeImpact;

public sealed record ChangeImpactSource(
    string SourceType,
    string SourceID,
    string Title,
    bool Archived,
    int? CurrentRevision,
    Guid? BaselineID,
    string Comparison);

/// <summary>
/// UsedRevisions is an array, so record equality compares it by reference, not by its contents.
/// </summary>
public sealed record ChangeImpactRow(
    string Context,
    int TestCaseID,
    int TestCaseVariantID,
    int PlannedTestCaseID,
    int PlannedTestCaseVariantID,
    int TestPlanID,
    int TestRunID,
    string Title,
    string VariantTitle,
    string PlanTitle,
    string RunTitle,
    string Relationship,
    int[] UsedRevisions,
    bool InheritedSteps,
    bool InheritedExpectedResults,
    bool UsesSteps,
    bool UsesExpectedResults,
    bool Frozen);

public sealed record ChangeImpactReport(
    DateTime AnalyzedUtc,
    ChangeImpactSource Source,
    ChangeImpactRow[] Items,
    int Skip,
    int Take,
    bool HasMore);

public sealed class ChangeImpactException : Exception
{
    /// <summary>
    /// The code doubles as the exception message and stays readable through Code, and inner
    /// defaults to null when no cause is given.
    /// </summary>
    public ChangeImpactException(string code, Exception inner = null) : base(code, inner)
    {
        Code = code;
    }

    public string Code { get; }
}
