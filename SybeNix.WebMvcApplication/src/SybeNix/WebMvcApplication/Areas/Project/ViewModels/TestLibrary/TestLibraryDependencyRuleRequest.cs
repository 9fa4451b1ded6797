/*
 * Sets a rule on one dependency of a test case; Rule is nullable, so it can be left unset.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary
{
    public sealed class TestLibraryDependencyRuleRequest
    {
        public int TestCaseId { get; set; }
        public int DependencyId { get; set; }
        public int? Rule { get; set; }
    }
}
