namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Terminology;

public sealed class InlineImageFolderSessionHelper
{
}
