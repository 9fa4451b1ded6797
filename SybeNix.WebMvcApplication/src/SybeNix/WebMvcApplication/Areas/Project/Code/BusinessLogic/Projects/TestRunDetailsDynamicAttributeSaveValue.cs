/*
 * One dynamic attribute value to save, keyed by Id.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class TestRunDetailsDynamicAttributeSaveValue
{
    public int Id { get; set; }
    public string Value { get; set; }
}
