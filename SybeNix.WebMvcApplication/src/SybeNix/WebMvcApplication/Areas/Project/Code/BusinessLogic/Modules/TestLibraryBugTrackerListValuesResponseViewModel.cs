/*
 * Combines a success flag with a list of key/value entries; Values starts empty, not null, so
 * callers can add to it or enumerate it at once.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;

public sealed class TestLibraryBugTrackerListValuesResponseViewModel
{
    public bool IsSuccess { get; set; }
    public List<TestLibraryBugTrackerListValueViewModel> Values { get; set; } = new();
}
