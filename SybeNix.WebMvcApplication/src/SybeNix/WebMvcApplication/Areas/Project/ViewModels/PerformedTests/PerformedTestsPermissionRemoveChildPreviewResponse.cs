/*
 * Preview of removing permissions from child items: success and message, permission and target
 * totals, and the Targets list with an IsTruncated flag.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsPermissionRemoveChildPreviewResponse
{
	public bool IsSuccess { get; set; }

	public string Message { get; set; } = string.Empty;

	public int PermissionCount { get; set; }

	public int TargetCount { get; set; }

	public bool IsTruncated { get; set; }

	public List<PerformedTestsPermissionRemoveChildPreviewTargetViewModel> Targets { get; set; } = [];
}
