/*
 * Lists the outcomes an attachment operation in the test library can report; Success and
 * TestCaseNotFound are aliases that share the values of Succeeded and TargetNotFound.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.Authentication;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    public enum TestLibraryAttachmentCode
    {
        Succeeded,
        TargetNotFound,
        AttachmentNotFound,
        Denied,
        InvalidInput,
        InvalidFile,
        Success = Succeeded,
        TestCaseNotFound = TargetNotFound
    }
}
