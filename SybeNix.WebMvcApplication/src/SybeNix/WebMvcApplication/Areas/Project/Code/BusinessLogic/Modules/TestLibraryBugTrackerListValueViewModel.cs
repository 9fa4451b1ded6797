/*
 * An immutable key and value pair of strings with value-based equality, as C# records provide.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;

public sealed record TestLibraryBugTrackerListValueViewModel(string Key, string Value);
