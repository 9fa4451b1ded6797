/*
 * Carries one object attribute as submitted for saving; its string properties start empty rather
 * than null.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed class TestLibraryObjectAttributeSaveItem
{
    /// <summary>
    /// 0 for a new attribute.
    /// </summary>
    public int Id { get; set; }
    public string CategoryName { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
    public bool Entail { get; set; }
}
