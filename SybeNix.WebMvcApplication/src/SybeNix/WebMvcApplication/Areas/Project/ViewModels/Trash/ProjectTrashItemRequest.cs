namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Trash;

/// <summary>The route values naming one trash item (its <c>id</c>).</summary>
public sealed record ProjectTrashItemRequest<TId>(TId Id);
