/*
 * Holds one report action for display: a title, an action identifier and a read-only map of string
 * values.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;

public sealed class LocalBridgeReportActionViewModel
{
    public string Title { get; set; } = string.Empty;

    public string ActionId { get; set; } = string.Empty;

    public IReadOnlyDictionary<string, string> Values { get; set; } = new Dictionary<string, string>();
}
