/*
 * Browse entry for LDAP import with an identifier, display text, name, description, distinguished
 * name, email, and flags for already imported and selected.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class ProjectUserLdapImportBrowseItemViewModel
{
    public string Identifier { get; set; }
    public string Text { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string DistinguishedName { get; set; }
    public bool IsImported { get; set; }
    public bool IsSelected { get; set; }
    public string EMail { get; set; }
}
