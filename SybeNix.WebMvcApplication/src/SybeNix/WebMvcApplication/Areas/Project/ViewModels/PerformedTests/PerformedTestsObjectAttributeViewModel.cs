/*
 * One object attribute's settable values with no logic; it carries an Id, a separate ClientKey and
 * an AttributeStyleFieldId, all defaulting to zero.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsObjectAttributeViewModel
{
    public string ProvenanceDescription { get; set; }
    public int ClientKey { get; set; }
    public int Id { get; set; }
    public int AttributeStyleFieldId { get; set; }
    public string CategoryName { get; set; }
    public string Name { get; set; }
    public string Value { get; set; }
    /// <summary>
    /// Set independently of Value, so nothing here keeps the formatted text in step with it.
    /// </summary>
    public string ValueFormatted { get; set; }
    public bool Entail { get; set; }
    public bool IsDirect { get; set; }
    public string SourceCaption { get; set; }
}
