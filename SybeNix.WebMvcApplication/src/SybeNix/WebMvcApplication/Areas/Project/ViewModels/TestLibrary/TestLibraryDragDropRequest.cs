/*
 * Describes a drag-and-drop move in the tree: the id and item kind of both source and target, and
 * flags for dropping inside the target or inserting after it.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary
{
    public sealed class TestLibraryDragDropRequest
    {
        public int SourceId { get; set; }
        public string SourceItemKind { get; set; } = string.Empty;
        public int TargetId { get; set; }
        public string TargetItemKind { get; set; } = string.Empty;
        public bool DropInsideItem { get; set; }
        public bool InsertAfter { get; set; }
    }
}
