namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;

public static partial class ProjectStandardImportService
{
}
