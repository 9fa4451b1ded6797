/*
 * Computes test case statistics from recorded planned test case results and formats durations as
 * text. Each TimeSpan overload loads all results for one test case through a new TestRunManager
 * and reduces their durations to a minimum, maximum or average. Each string overload sums those
 * per-case values over a selection and formats the total with GetDurationString.
 * GetTestCaseStatistic works from result items chained to a test case and fills a
 * TestCaseStatistic with a count, per-result percentages and, when the testing timer is on,
 * durations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Statistic;

public sealed class StatisticManager
{
    private Project _project;

    public StatisticManager(Project project)
    {
        _project = project;
    }

    public TimeSpan GetFastestTestResultTimeSpan(int testCaseID)
    {
        TestRunManager trmgr = new(_project);
        PlannedTestCaseResultItemCollection plannedTestCaseResults =
            trmgr.GetAllPlannedTestCaseResultItemsForTestCase(testCaseID);

        // With no results this yields zero; otherwise the smallest signed duration is picked first
        // and only then made non-negative by Duration().
        return !plannedTestCaseResults.Any()
            ? TimeSpan.Zero
            : plannedTestCaseResults.Min(x => x.Duration).Duration();
    }

    public TimeSpan GetSlowestTestResultTimeSpan(int testCaseID)
    {
        TestRunManager trmgr = new(_project);
        PlannedTestCaseResultItemCollection plannedTestCaseResults =
            trmgr.GetAllPlannedTestCaseResultItemsForTestCase(testCaseID);

        return !plannedTestCaseResults.Any()
            ? TimeSpan.Zero
            : plannedTestCaseResults.Max(x => x.Duration).Duration();
    }

    public TimeSpan GetAverageTestResultTimeSpan(int testCaseID)
    {
        TestRunManager trmgr = new(_project);
        PlannedTestCaseResultItemCollection plannedTestCaseResults =
            trmgr.GetAllPlannedTestCaseResultItemsForTestCase(testCaseID);

        return !plannedTestCaseResults.Any()
            ? TimeSpan.Zero
            : TimeSpan.FromTicks((long)(plannedTestCaseResults.Average(x => x.Duration.Ticks)));
    }

    public TestCaseStatistic GetTestCaseStatistic(TestCase testCase)
    {
        // Both lists start empty, so a test case without chained results gets empty lists rather
        // than null.
        TestCaseStatistic testCaseStatistic = new() { Results = [], Durations = [] };

        // The throwaway instance is cast to IChainElement only to read the chain table name that
        // GetChainedItems needs.
        List<PlannedTestCaseResultItem> plannedTestUnitResultItemChainedPreviously = ChainingManager
            .GetChainedItems(testCase, ((IChainElement)new PlannedTestCaseResultItem()).ChainItemTableName, true, true)
            .Cast<PlannedTestCaseResultItem>().ToList();

        if (!plannedTestUnitResultItemChainedPreviously.Any())
        {
            return testCaseStatistic;
        }

        // The first Results entry is the total count of chained result items.
        testCaseStatistic.Results.Add(new KeyValuePair<string, string>(Resources.TestCaseDetailStatisticResults,
            (plannedTestUnitResultItemChainedPreviously.Count).ToString()));

        List<string> resultNames = [.. plannedTestUnitResultItemChainedPreviously.Select(x => x.TestResult.Name)];
        // Each distinct result name gets its share of all items, e.g. 3 of 4 items with the same
        // name gives 75.0 %.
        foreach (string resultName in resultNames.DistinctBy(x => x).ToList())
        {
            testCaseStatistic.Results.Add(new KeyValuePair<string, string>(resultName,
                $"{((double)resultNames.Count(x => x == resultName) / resultNames.Count) * 100.0:0.0} %"));
        }

        // When the project setting is off, Durations stays empty.
        if (testCase.Project.Settings.UseTestingTimer)
        {
            if (plannedTestUnitResultItemChainedPreviously.Count > 1)
            {
                testCaseStatistic.Durations.Add(new KeyValuePair<string, string>(Resources.TestCaseDetailStatisticDurationMin,
                    GetDurationString(plannedTestUnitResultItemChainedPreviously.Min(x => x.Duration))));
                testCaseStatistic.Durations.Add(new KeyValuePair<string, string>(Resources.TestCaseDetailStatisticDurationMax,
                    GetDurationString(plannedTestUnitResultItemChainedPreviously.Max(x => x.Duration))));
                // Integer division of the summed ticks truncates; the single-item branch below
                // uses the same formula, which reduces to that item's own duration.
                testCaseStatistic.Durations.Add(new KeyValuePair<string, string>(Resources.TestCaseDetailStatisticDurationAvg,
                    GetDurationString(TimeSpan.FromTicks(
                        plannedTestUnitResultItemChainedPreviously.Sum(x => x.Duration.Ticks) /
                        plannedTestUnitResultItemChainedPreviously.Count))));
            }
            else
            {
                testCaseStatistic.Durations.Add(new KeyValuePair<string, string>(Resources.TestCaseDetailStatisticDuration,
                    GetDurationString(TimeSpan.FromTicks(
                        plannedTestUnitResultItemChainedPreviously.Sum(x => x.Duration.Ticks) /
                        plannedTestUnitResultItemChainedPreviously.Count))));
            }
        }

        return testCaseStatistic;
    }

    /// <summary>
    /// Shows the largest non-zero unit and every smaller unit down to minutes, dropping seconds: 1
    /// h 5 min 30 s shows hours and minutes, 45 s shows "&lt; 1" minute, and under one second or a
    /// negative value shows a dash.
    /// </summary>
    public string GetDurationString(TimeSpan duration)
    {
        if (duration.Days > 0)
        {
            return $"{duration.Days} {Resources.ShortcutDurationDays} {duration.Hours} {Resources.ShortcutDurationHours} {duration.Minutes} {Resources.ShortcutDurationMinutes}";
        }

        if (duration.Hours > 0)
        {
            return $"{duration.Hours} {Resources.ShortcutDurationHours} {duration.Minutes} {Resources.ShortcutDurationMinutes}";
        }

        if (duration.Minutes > 0)
        {
            return $"{duration.Minutes} {Resources.ShortcutDurationMinutes}";
        }

        return duration.Seconds > 0 ? "< 1 " + Resources.ShortcutDurationMinutes : "–";
    }

    /// <summary>
    /// Adds up the slowest time of each selected test case, each loaded separately; an empty
    /// selection sums to zero and formats as a dash.
    /// </summary>
    public string GetSlowestTestResultTimeSpan(IEnumerable<int> selItems)
    {
        return GetDurationString(TimeSpan.FromTicks(selItems.Sum(selItem => GetSlowestTestResultTimeSpan(selItem).Ticks)));
    }

    public string GetFastestTestResultTimeSpan(IEnumerable<int> selItems)
    {
        return GetDurationString(TimeSpan.FromTicks(selItems.Sum(selItem => GetFastestTestResultTimeSpan(selItem).Ticks)));
    }

    public string GetAverageTestResultTimeSpan(IEnumerable<int> selItems)
    {
        return GetDurationString(TimeSpan.FromTicks(selItems.Sum(selItem => GetAverageTestResultTimeSpan(selItem).Ticks)));
    }
}
