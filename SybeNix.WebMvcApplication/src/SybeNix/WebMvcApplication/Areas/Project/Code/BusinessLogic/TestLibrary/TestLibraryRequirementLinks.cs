/*
 * Enums for linking test cases to requirements: the requested operation, where Create and Remove
 * alias Link and Unlink, and the result codes, where Success aliases Succeeded.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Code.Authentication;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    public enum TestLibraryRequirementLinkOperation
    {
        Link,
        Unlink,
        Create = Link,
        Remove = Unlink,
    }

    public enum TestLibraryRequirementLinkCode
    {
        Succeeded,
        RequirementsDisabled,
        TestCaseNotFound,
        RequirementChapterNotFound,
        Denied,
        Success = Succeeded
    }
}
