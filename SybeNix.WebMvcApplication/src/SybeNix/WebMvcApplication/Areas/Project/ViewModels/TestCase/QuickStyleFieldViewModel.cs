using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase;

public sealed class QuickStyleFieldViewModel
{
    /// <summary>The field's ID, which a posted grid cell names (the planned case dialog's quick rows).</summary>
    public int Id { get; set; }
    public QuickStyleFieldMainType FieldMainType { get; set; }
    public QuickStyleFieldType FieldType { get; set; }
    public string? Name { get; set; }
    /// <summary>The grid column's data field (QuickStyleViewModelHelper.MakeStableNameForGrid).</summary>
    public string? StableNameForGrid { get; set; }
    public bool TextEnterable { get; set; }
    public string[]? DropDownItems { get; set; }
    /// <summary>A new grid row's value: the expanded default first, then the default as stored.</summary>
    public string? DefaultValue { get; set; }
    public string? DefaultValueExpanded { get; set; }
}
