/*
 * Names one selectable scope choice for the export by object type, numeric ID and title, as an
 * immutable record. Its constructor and Deconstruct cover the same three values in the same order.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;

/// <summary>
/// Eine Option für den Scope des LibraryBaseline-Exports (Basis-Teil / Testkategorie).
/// </summary>
public sealed record LibraryBaselineScopeOption
{
    public LibraryBaselineScopeOption(string ObjectType, int ObjectID, string Title)
    {
        this.ObjectType = ObjectType;
        this.ObjectID = ObjectID;
        this.Title = Title;
    }

    public string ObjectType { get; init; }
    public int ObjectID { get; init; }
    public string Title { get; init; }

    public void Deconstruct(out string ObjectType, out int ObjectID, out string Title)
    {
        ObjectType = this.ObjectType;
        ObjectID = this.ObjectID;
        Title = this.Title;
    }
}
