using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui
{
    public static class GuiUserRoleExtensions
    {
        /// <summary>
        /// The user role a GUI role stands for; null for All and None, which name no user role.
        /// </summary>
        public static UserRole? MapRole(this GuiUserRole role)
        {
            return role switch
            {
                GuiUserRole.Tester => UserRole.Tester,
                GuiUserRole.TestManager => UserRole.TestManager,
                GuiUserRole.ReqManager => UserRole.ReqManager,
                GuiUserRole.ProjectManager => UserRole.ProjectManager,
                GuiUserRole.Administrator => UserRole.Administrator,
                _ => null,
            };
        }
    }
}
