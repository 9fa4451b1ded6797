namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

/// <summary>
/// Message codes of the release overview; their names are the codes the exceptions carry.
/// </summary>
internal enum ReleaseComparisonMessage
{
    OverviewTextTooLong,
    OverviewExportBusy,
    SnapshotTooLarge
}

internal enum ReleaseReplanMessage
{
    ReleaseOverviewUnavailable
}
