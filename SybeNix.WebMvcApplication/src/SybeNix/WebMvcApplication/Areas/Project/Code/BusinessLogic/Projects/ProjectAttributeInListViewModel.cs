/*
 * List row for a project attribute, carrying the raw Value and a separately filled ValueFormatted,
 * plus ids, category, name and the Entail flag.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class ProjectAttributeInListViewModel
{
    public int Id { get; set; }
    public int AttributeStyleFieldId { get; set; }
    public string CategoryName { get; set; }
    public string Name { get; set; }
    public string Value { get; set; }
    public string ValueFormatted { get; set; }
    public bool Entail { get; set; }
}
