/*
 * Result of a batch defect-link operation: success flag and code.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;

public sealed class DefectLinkBatchResult
{
    public bool IsSuccess { get; set; }
    public DefectLinkCode Code { get; set; }
}
