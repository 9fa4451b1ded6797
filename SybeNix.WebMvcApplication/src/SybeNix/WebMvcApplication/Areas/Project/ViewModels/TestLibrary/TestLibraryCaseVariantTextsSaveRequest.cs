/*
 * Carries the prerequisites, steps and expected results HTML saved for one test case and one of
 * its variants.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed class TestLibraryCaseVariantTextsSaveRequest
{
    public int TestCaseId { get; set; }

    public int VariantId { get; set; }

    public string PrerequisitesHtml { get; set; }

    public string TestStepsHtml { get; set; }

    public string ExpectedResultsHtml { get; set; }
}
