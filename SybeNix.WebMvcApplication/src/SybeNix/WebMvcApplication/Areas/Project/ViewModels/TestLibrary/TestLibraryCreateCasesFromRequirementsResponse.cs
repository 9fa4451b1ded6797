/*
 * Holds the outcome of creating test cases from requirements: success and message, how many were
 * created or skipped, the first new case id with a details link, and a title. Strings start empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary
{
    public sealed class TestLibraryCreateCasesFromRequirementsResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; } = string.Empty;
        public int CreatedCount { get; set; }
        public int SkippedCount { get; set; }
        public int FirstTestCaseId { get; set; }
        public string DetailsUrl { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
    }
}
