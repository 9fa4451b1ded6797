/*
 * Reports the result of previewing child permission removal: a success flag and message, the
 * permission and target counts, and a target list that may be truncated.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementPermissionRemoveChildPreviewResponse
{
    public bool IsSuccess { get; set; }

    public string Message { get; set; } = string.Empty;

    public int PermissionCount { get; set; }

    public int TargetCount { get; set; }

    public bool IsTruncated { get; set; }

    public List<RequirementPermissionRemoveChildPreviewTargetViewModel> Targets { get; set; } = new();
}
