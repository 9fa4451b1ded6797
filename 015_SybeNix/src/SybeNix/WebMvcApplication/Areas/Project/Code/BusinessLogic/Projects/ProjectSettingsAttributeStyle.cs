namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class ProjectSettingsAttributeStyle
{
    public SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyleFor StyleFor { get; set; }
    public SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyle StyleValue { get; set; }
}
