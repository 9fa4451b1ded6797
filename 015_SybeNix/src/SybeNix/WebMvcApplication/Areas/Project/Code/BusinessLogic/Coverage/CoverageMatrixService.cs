namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Coverage;

public sealed class CoverageMatrixService
{
}
