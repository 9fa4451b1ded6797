/*
 * Label and value string pairs filled by StatisticManager: counts and percentages in Results,
 * formatted durations in Durations.
 */
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Statistic;

public class TestCaseStatistic
{
    public List<KeyValuePair<string, string>> Results { get; set; }
    public List<KeyValuePair<string, string>> Durations { get; set; }
}
