namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute;

public sealed class AttributeViewModel
{
    public string TypeString { get; set; }
    public int EditorHeight { get; set; }
    public int ID { get; set; }
}
