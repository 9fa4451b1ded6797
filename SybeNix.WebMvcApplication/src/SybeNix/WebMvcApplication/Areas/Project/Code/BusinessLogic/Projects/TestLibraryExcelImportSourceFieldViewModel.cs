/*
 * Option for an Excel import source field, with its value, display text and group name.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class TestLibraryExcelImportSourceFieldViewModel
{
    public string Value { get; set; }
    public string Text { get; set; }
    public string Group { get; set; }
}
