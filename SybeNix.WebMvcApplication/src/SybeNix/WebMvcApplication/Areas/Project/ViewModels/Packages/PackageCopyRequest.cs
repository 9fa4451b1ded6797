/*
 * Carries the options for copying a package: the source package id, an optional target container,
 * the naming parts, whether priorities and estimated effort times come along, an optional start
 * and end date, and a TestRunCloneMode that defaults to WithAttributesWithoutDocuments.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Packages;

public sealed class PackageCopyRequest
{
	public int PackageId { get; set; }

	public int? TargetContainerId { get; set; }

	/// <summary>
	/// The copy is named prefix + package title + suffix.
	/// </summary>
	public string NamePrefix { get; set; } = string.Empty;

	public string NameSuffix { get; set; } = string.Empty;

	public bool CopyPriorities { get; set; }

	public bool CopyEstimatedEffortTimes { get; set; }

	public string NewElementName { get; set; } = string.Empty;

	public DateTime? StartDate { get; set; }

	public DateTime? EndDate { get; set; }

	public TestRunCloneMode CloneMode { get; set; } = TestRunCloneMode.WithAttributesWithoutDocuments;
}
