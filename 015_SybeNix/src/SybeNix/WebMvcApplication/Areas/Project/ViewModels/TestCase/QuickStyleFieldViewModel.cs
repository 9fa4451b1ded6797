using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase;

public sealed class QuickStyleFieldViewModel
{
    public QuickStyleFieldMainType FieldMainType { get; set; }
}
