namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// One row of the import tree, carrying its row key, its parent's key and the
/// persistent id and kind of the item it stands for.
/// </summary>
public sealed record TestLibraryProjectImportTreeItem(
    string Key,
    int ItemId,
    string ItemKind,
    string ParentKey,
    string Title
);
