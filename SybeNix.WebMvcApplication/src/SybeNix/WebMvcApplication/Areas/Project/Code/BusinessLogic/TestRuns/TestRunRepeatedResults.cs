/*
 * Declares records for test run data row results, a paged result set with a HasMore flag, and
 * name/value pairs, plus a helper that maps free-form result filter strings onto five canonical
 * values and checks a result mode against them.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

public sealed record TestRunDataRowResult(
    int PlannedTestCaseVariantId,
    string Title,
    int? ResultDefinitionId);

public sealed record TestRunDataRowResultsPage(
    TestRunDataRowResult[] Items,
    bool HasMore);

public sealed record TestRunDataRowValue(string Name, string Value);

public static class TestCaseListResultFilterHelper
{
    public const string All = "all";
    public const string Open = "open";
    public const string Problem = "problem";
    public const string Success = "success";
    public const string Tested = "tested";

    private const string ErroneousAlias = "erroneous";
    private const string FilledAlias = "filled";
    private const string SuccessfulAlias = "successful";
    private const string UnfilledAlias = "unfilled";

    public static string Normalize(string? filter)
    {
        // Input is trimmed and lower-cased invariantly, and each alias maps to its canonical
        // value. Anything unknown, including null, becomes All. Example: " Erroneous " gives
        // "problem".
        return (filter ?? string.Empty).Trim().ToLowerInvariant() switch
        {
            Open or UnfilledAlias => Open,
            Problem or ErroneousAlias => Problem,
            Success or SuccessfulAlias => Success,
            Tested or FilledAlias => Tested,
            _ => All
        };
    }

    public static bool IsActive(string? currentFilter, string filter)
    {
        // Both sides are normalised, so "filled" is active when the current filter is "Tested",
        // and a null current filter equals "all".
        return Normalize(currentFilter) == Normalize(filter);
    }

    public static bool Matches(string filter, TestResultMode? mode)
    {
        // Open and Tested are exact complements, with a null mode counting as open, and an unknown
        // filter matches every mode.
        return Normalize(filter) switch
        {
            Open => IsOpen(mode),
            Problem => mode is TestResultMode.Error or TestResultMode.CouldNotTest,
            Success => mode == TestResultMode.Success,
            Tested => !IsOpen(mode),
            _ => true
        };
    }

    private static bool IsOpen(TestResultMode? mode)
    {
        return mode is null or TestResultMode.NotFilled;
    }
}
