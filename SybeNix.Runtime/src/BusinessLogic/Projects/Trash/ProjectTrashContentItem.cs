namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

/// <summary>
/// Kind and title of one item in a trash preview.
/// </summary>
public sealed record ProjectTrashContentItem(string Kind, string Title);
