/*
 * Pairs an editor key with a height to save; EditorKey has no initializer and starts as null.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary
{
    public sealed class TestLibraryEditorHeightSaveRequest
    {
        public string EditorKey { get; set; }
        public int Height { get; set; }
    }
}
