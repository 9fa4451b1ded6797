using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.Authentication;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    /// <summary>
    /// Result codes for test library creation; Success aliases Created at 0, and MissingQuickStyle
    /// is the only failure besides Denied.
    /// </summary>
    public enum TestLibraryCreateCode
    {
        Created,
        Denied,
        MissingQuickStyle,
        Success = Created
    }
}
