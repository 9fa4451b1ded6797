/*
 * Result codes for structural test library changes; Unchanged is reported apart from Succeeded,
 * and Success aliases Succeeded at 0.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Code.Authentication;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    public enum TestLibraryStructureCode
    {
        Succeeded,
        Unchanged,
        Denied,
        InvalidTarget,
        Referenced,
        ExecutionFailed,
        Success = Succeeded
    }
}
