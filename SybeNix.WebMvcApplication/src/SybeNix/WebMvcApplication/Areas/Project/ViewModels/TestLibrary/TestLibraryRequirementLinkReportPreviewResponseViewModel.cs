/*
 * Holds the result of a requirement link report preview: success flag and message, title, and
 * counts of test units, cases, linked and unlinked cases, requirement links and hidden links.
 * Strings default to empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary
{
    public sealed class TestLibraryRequirementLinkReportPreviewResponseViewModel
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public int TestUnitCount { get; set; }
        public int TestCaseCount { get; set; }
        public int LinkedTestCaseCount { get; set; }
        public int RequirementLinkCount { get; set; }
        public int UnlinkedTestCaseCount { get; set; }
        public int HiddenRequirementLinkCount { get; set; }
    }
}
