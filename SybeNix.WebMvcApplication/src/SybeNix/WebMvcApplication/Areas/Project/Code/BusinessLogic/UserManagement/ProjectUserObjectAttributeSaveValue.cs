/*
 * Settable holder for one object attribute value to save; its string properties have no
 * initializer, so they stay null unless set.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;

public sealed class ProjectUserObjectAttributeSaveValue
{
    public string Name { get; set; }
    public int Id { get; set; }
    public int AttributeStyleFieldId { get; set; }
    public string CategoryName { get; set; }
    public string Value { get; set; }
    public bool Entail { get; set; }
}
