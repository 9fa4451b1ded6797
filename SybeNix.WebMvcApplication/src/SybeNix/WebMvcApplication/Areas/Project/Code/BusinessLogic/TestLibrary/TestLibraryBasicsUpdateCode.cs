/*
 * Result codes for a test library basics update; Updated is 0, so a default value reads as
 * Updated.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.Authentication;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    public enum TestLibraryBasicsUpdateCode
    {
        Updated,
        Denied,
    }
}
