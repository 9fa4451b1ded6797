/*
 * Settable Id, Title and FullVisualParentPath with no logic; the strings start null.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase;

public sealed class PlannedTestCaseInListViewModel
{
    public int Id { get; set; }
    public string Title { get; set; }
    public string FullVisualParentPath { get; set; }
}
