/*
 * Holds a coverage report preview result: success flag and message, title, counts of units, cases,
 * variants, usages and executed usages, and the last execution as display text. Strings default to
 * empty rather than null.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary
{
    public sealed class TestLibraryCoverageReportPreviewResponseViewModel
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public int TestUnitCount { get; set; }
        public int TestCaseCount { get; set; }
        public int VariantCount { get; set; }
        public int UsageCount { get; set; }
        public int ExecutedUsageCount { get; set; }
        public string LastExecutionCaption { get; set; } = string.Empty;
    }
}
