/*
 * Internal project features, numbered 0 for Requirements through 4 for LibraryHealth.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.Http
{
    internal enum ProjectFeature
    {
        Requirements,
        ExploratoryTesting,
        ReferenceBaselines,
        ReusableTestSteps,
        LibraryHealth,
    }
}
