/*
 * Orders a TestRunCollection by a sort token found in a free-text filter. ResolveSortOperator
 * scans the filter for the tokens in SortOperators order. DoSort maps the chosen token to a
 * Comparison and sorts the collection with it. Every comparison breaks ties through
 * compareNewestStarted, so runs with equal keys still come out ordered by start date and then ID.
 * Only the activity sort reads extra data, and it fetches activity for all runs in a single call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

public static class TestRunSortingHelper
{
    public const string SortOperatorNewestStarted = "sort:newest";
    public const string SortOperatorOldestStarted = "sort:oldest";
    public const string SortOperatorTitleAscending = "sort:title";
    public const string SortOperatorState = "sort:state";
    public const string SortOperatorEnvironment = "sort:environment";
    public const string SortOperatorResult = "sort:result";
    public const string SortOperatorValidFrom = "sort:validfrom";
    public const string SortOperatorValidTo = "sort:validto";
    public const string SortOperatorCreated = "sort:created";
    public const string SortOperatorModified = "sort:modified";
    public const string SortOperatorFinished = "sort:finished";
    public const string SortOperatorActivity = "sort:activity";

    /// <summary>
    /// Order matters here, because ResolveSortOperator returns the first entry it finds. For
    /// example, "sort:state sort:title" resolves to sort:title because the title entry comes first
    /// in the list.
    /// </summary>
    public static IReadOnlyCollection<string> SortOperators { get; } =
    [
        SortOperatorNewestStarted,
        SortOperatorOldestStarted,
        SortOperatorTitleAscending,
        SortOperatorState,
        SortOperatorEnvironment,
        SortOperatorResult,
        SortOperatorValidFrom,
        SortOperatorValidTo,
        SortOperatorCreated,
        SortOperatorModified,
        SortOperatorFinished,
        SortOperatorActivity
    ];

    public static TestRunCollection DoSort(TestRunCollection? testRuns, string? filter = null)
    {
        // Null or single-element input is returned unchanged without resolving the filter, and a
        // null argument comes back as null.
        if (testRuns == null || testRuns.Count <= 1)
        {
            return testRuns!;
        }

        string sortOperator = ResolveSortOperator(filter);
        // A switch expression evaluates only the arm it selects, so the activity read happens only
        // for sort:activity. That read uses the first run's Project for the IDs of every run. Both
        // sort:newest and unknown tokens reach the default arm.
        Comparison<TestRun> comparison = sortOperator switch
        {
            SortOperatorOldestStarted => compareOldestStarted,
            SortOperatorTitleAscending => compareTitleAscending,
            SortOperatorState => compareStateAscending,
            SortOperatorEnvironment => compareEnvironmentAscending,
            SortOperatorResult => compareResultAscending,
            SortOperatorValidFrom => compareValidFromAscending,
            SortOperatorValidTo => compareValidToAscending,
            SortOperatorCreated => compareCreatedDescending,
            SortOperatorModified => compareModifiedDescending,
            SortOperatorFinished => compareFinishedDescending,
            SortOperatorActivity => compareActivityDescending(TestRunActivityReader.Read(testRuns[0].Project, testRuns.Select(run => run.ID))),
            _ => compareNewestStarted
        };

        // The collection's own Sort method is used, and the same instance is returned.
        testRuns.Sort(comparison);
        return testRuns;
    }

    public static string ResolveSortOperator(string? filter)
    {
        // A blank filter and a filter with no standalone token both resolve to sort:newest.
        if (string.IsNullOrWhiteSpace(filter))
        {
            return SortOperatorNewestStarted;
        }

        foreach (string sortOperator in SortOperators)
        {
            if (hasStandaloneOperator(filter, sortOperator))
            {
                return sortOperator;
            }
        }

        return SortOperatorNewestStarted;
    }

    private static bool hasStandaloneOperator(string filter, string sortOperator)
    {
        // The token must be bounded by the string ends or whitespace, and the match ignores case.
        // "Sort:Title" matches, but "sort:titles" and "x-sort:title" do not.
        return Regex.IsMatch(
            filter,
            "(^|\\s)" + Regex.Escape(sortOperator) + "($|\\s)",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    }

    /// <summary>
    /// This is the base order for all the other comparisons: the later SortDate comes first, and
    /// the higher ID comes first when dates tie.
    /// </summary>
    private static int compareNewestStarted(TestRun x, TestRun y)
    {
        int result = WebTestRunStart.SortDate(y).CompareTo(WebTestRunStart.SortDate(x));
        return result == 0 ? y.ID.CompareTo(x.ID) : result;
    }

    /// <summary>
    /// The mirror of compareNewestStarted: the earlier SortDate comes first, and the lower ID comes
    /// first on ties.
    /// </summary>
    private static int compareOldestStarted(TestRun x, TestRun y)
    {
        int result = WebTestRunStart.SortDate(x).CompareTo(WebTestRunStart.SortDate(y));
        return result == 0 ? x.ID.CompareTo(y.ID) : result;
    }

    private static int compareTitleAscending(TestRun x, TestRun y)
    {
        // The comparison uses the current culture, so the title order can differ between request
        // cultures.
        int result = string.Compare(x.TitleIntelligent, y.TitleIntelligent, StringComparison.CurrentCultureIgnoreCase);
        return result == 0 ? compareNewestStarted(x, y) : result;
    }

    private static int compareStateAscending(TestRun x, TestRun y)
    {
        int result = x.State.CompareTo(y.State);
        return result == 0 ? compareNewestStarted(x, y) : result;
    }

    private static int compareEnvironmentAscending(TestRun x, TestRun y)
    {
        // Runs whose environments share a name are kept apart by environment ID before the
        // start-date order applies. Runs with no project or no environment get an empty name and
        // sort first.
        int result = string.Compare(getEnvironmentName(x), getEnvironmentName(y), StringComparison.CurrentCultureIgnoreCase);
        if (result != 0)
        {
            return result;
        }

        result = x.TestEnvironmentID.CompareTo(y.TestEnvironmentID);
        return result == 0 ? compareNewestStarted(x, y) : result;
    }

    private static int compareResultAscending(TestRun x, TestRun y)
    {
        // Empty names sort before all others. A run gets an empty name when it has no project or
        // no cumulated result name.
        int result = string.Compare(
            getCumulatedResultName(x),
            getCumulatedResultName(y),
            StringComparison.CurrentCultureIgnoreCase);
        return result == 0 ? compareNewestStarted(x, y) : result;
    }

    private static int compareValidFromAscending(TestRun x, TestRun y)
    {
        // Runs missing the date go after the dated ones, and two missing dates fall back to the
        // start-date order.
        int result = compareNullableDateAscendingNullLast(x.ValidFrom, y.ValidFrom);
        return result == 0 ? compareNewestStarted(x, y) : result;
    }

    private static int compareValidToAscending(TestRun x, TestRun y)
    {
        int result = compareNullableDateAscendingNullLast(x.ValidTo, y.ValidTo);
        return result == 0 ? compareNewestStarted(x, y) : result;
    }

    private static int compareCreatedDescending(TestRun x, TestRun y)
    {
        // The created, modified and finished sorts put the newest first, which is why y is
        // compared with x.
        int result = y.DateCreated.CompareTo(x.DateCreated);
        return result == 0 ? compareNewestStarted(x, y) : result;
    }

    private static int compareModifiedDescending(TestRun x, TestRun y)
    {
        int result = y.DateModified.CompareTo(x.DateModified);
        return result == 0 ? compareNewestStarted(x, y) : result;
    }

    private static int compareFinishedDescending(TestRun x, TestRun y)
    {
        int result = y.DateFinished.CompareTo(x.DateFinished);
        return result == 0 ? compareNewestStarted(x, y) : result;
    }

    /// <summary>
    /// The latest result activity first; runs without results go after all others.
    /// </summary>
    private static Comparison<TestRun> compareActivityDescending(IReadOnlyDictionary<int, DateTime> activity) => (x, y) =>
    {
        // A run absent from the activity map reads as DateTime.MinValue, and that is what places
        // it after all others.
        int result = activity.GetValueOrDefault(y.ID).CompareTo(activity.GetValueOrDefault(x.ID));
        return result == 0 ? compareNewestStarted(x, y) : result;
    };

    private static string getEnvironmentName(TestRun testRun)
    {
        // Without a project, the environment is not read and the run gets an empty name.
        if (testRun.Project is null)
        {
            return string.Empty;
        }

        return testRun.TestEnvironment?.Name ?? string.Empty;
    }

    private static string getCumulatedResultName(TestRun testRun)
    {
        if (testRun.Project is null)
        {
            return string.Empty;
        }

        return testRun.CumulatedResultName ?? string.Empty;
    }

    /// <summary>
    /// Worked cases: (value, null) gives -1, (null, value) gives 1, and (null, null) gives 0. In
    /// ascending order, nulls therefore end up after every date.
    /// </summary>
    private static int compareNullableDateAscendingNullLast(DateTime? x, DateTime? y)
    {
        if (x.HasValue && y.HasValue)
        {
            return x.Value.CompareTo(y.Value);
        }

        if (x.HasValue)
        {
            return -1;
        }

        return y.HasValue ? 1 : 0;
    }
}
