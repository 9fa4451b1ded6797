/*
 * Posted JSON body naming a test case, a test run, a retest execution token and a draft revision
 * string.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class RunJsonPostViewModel
{
    public string RetestExecutionToken { get; set; }
    public int TestCaseId { get; set; }
    public int TestRunId { get; set; }
    public string DraftRevision { get; set; }
}
