/*
 * Two web experience profiles; Full is 0, so a default value selects Full rather than
 * TestExecutionFocused.
 */
using Newtonsoft.Json;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.Authentication;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.WebExperience
{
    public enum ProjectWebExperienceProfile
    {
        Full,
        TestExecutionFocused,
    }
}
