using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase;

public sealed class QuickStyleFieldViewModel
{
    public QuickStyleFieldMainType FieldMainType { get; set; }
    public QuickStyleFieldType FieldType { get; set; }
    public string? Name { get; set; }
    /// <summary>The grid column's data field (QuickStyleViewModelHelper.MakeStableNameForGrid).</summary>
    public string? StableNameForGrid { get; set; }
    public bool TextEnterable { get; set; }
    public string[]? DropDownItems { get; set; }
}
