namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;

public sealed class WindowsClientUserManagementProcessor
{
}
