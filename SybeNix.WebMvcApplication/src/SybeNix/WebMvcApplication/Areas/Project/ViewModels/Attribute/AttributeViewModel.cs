namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute;

/// <summary>One promoted attribute as the dynamic attribute editors show it; TypeString names the field type.</summary>
public sealed class AttributeViewModel
{
    public string TypeString { get; set; }
    public int EditorHeight { get; set; }
    public int ID { get; set; }
    public string Key { get; set; }
    public string Value { get; set; }
    public bool IsRequired { get; set; }
    public int MinValue { get; set; }
    public int MaxValue { get; set; }
    public string[] DropDownItems { get; set; } = [];
    public bool TextEnterable { get; set; }
    public string LabelText { get; set; }
    public string[] TextSuggestions { get; set; } = [];
}
