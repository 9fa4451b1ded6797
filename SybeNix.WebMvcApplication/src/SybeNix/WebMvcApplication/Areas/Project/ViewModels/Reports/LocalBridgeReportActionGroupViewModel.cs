/*
 * A titled group of actions; Actions starts as an empty read-only list rather than null.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;

public sealed class LocalBridgeReportActionGroupViewModel
{
    public string Category { get; set; }
    public string Title { get; set; }
    public IReadOnlyList<LocalBridgeReportActionViewModel> Actions { get; set; } = [];
}
