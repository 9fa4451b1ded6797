/*
 * Save request for an attribute style; Name and CategoryName are nullable, DescriptionRaw is not,
 * and it also carries a display column count.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class ProjectAttributeStyleSaveRequest
{
    public string? Name { get; set; }
    public int Id { get; set; }
    public string? CategoryName { get; set; }
    public string DescriptionRaw { get; set; }
    public int PromotionDisplayColumnCount { get; set; }
}
