/*
 * One attribute's values to save, without logic; Id and AttributeStyleFieldId both default to zero
 * and Entail to false.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementObjectAttributeSaveItem
{
    public string Name { get; set; }
    public int Id { get; set; }
    public int AttributeStyleFieldId { get; set; }
    public string CategoryName { get; set; }
    public string Value { get; set; }
    public bool Entail { get; set; }
}
