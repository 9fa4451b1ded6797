/*
 * Result codes for a test library import from a project; Success aliases Succeeded, both 0.
 */
using System.ComponentModel.DataAnnotations;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    public enum TestLibraryProjectImportCode
    {
        Succeeded,
        InvalidRequest,
        NothingSelected,
        NotFoundOrDenied,
        TargetChanged,
        Success = Succeeded
    }
}
