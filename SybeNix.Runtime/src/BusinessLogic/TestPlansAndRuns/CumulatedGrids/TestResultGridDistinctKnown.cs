/*
 * Names the two tables and five columns of a test result grid as string constants, so code that
 * reads the grid and code that writes it share one spelling.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids
{
    public static class TestResultGridDistinctKnownTables
    {
        /// <summary>
        /// The cumulated table is named "main", not "Cumulated".
        /// </summary>
        public const string Cumulated = "main";
        public const string Distinct = "distinct";
    }

    public static class TestResultGridDistinctKnownColumns
    {
        public const string Result          = "Result";
        public const string ResultTextColor = "ResultTextColor";
        public const string ResultChartColor= "ResultChartColor";
        public const string Percent         = "Percent";
        public const string Count           = "Count";
    }
}
