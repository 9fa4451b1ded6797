/*
 * Pairs a chapter id with a test case id; both are plain integers that default to zero.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementLinkTestCaseRequest
{
    public int ChapterId { get; set; }
    public int TestCaseId { get; set; }
}
