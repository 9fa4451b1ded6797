/*
 * Describes one selectable dependency target: a numeric value with display text and a path, both
 * strings defaulting to empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary
{
    public sealed class TestLibraryDependencyCandidateViewModel
    {
        public int Value { get; set; }
        public string Text { get; set; } = string.Empty;
        public string Path { get; set; } = string.Empty;
    }
}
