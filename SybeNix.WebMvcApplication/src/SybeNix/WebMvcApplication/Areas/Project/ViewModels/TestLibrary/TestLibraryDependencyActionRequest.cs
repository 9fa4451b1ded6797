/*
 * Asks for an action on a test case's dependency; both dependency ids are nullable, so either may
 * be omitted.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary
{
    public sealed class TestLibraryDependencyActionRequest
    {
        public int TestCaseId { get; set; }
        public string Direction { get; set; } = string.Empty;
        public int? DependencyId { get; set; }
        public int? DependsOnTestCaseId { get; set; }
    }
}
