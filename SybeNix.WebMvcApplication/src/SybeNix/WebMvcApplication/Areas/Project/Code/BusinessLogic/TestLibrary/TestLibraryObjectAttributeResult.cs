/*
 * Holds a result code and message, with counts of attributes added, updated, overridden and
 * removed.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed record TestLibraryObjectAttributeResult(
    TestLibraryAttributeCode Code,
    string Message,
    int AddedCount,
    int UpdatedCount,
    int OverriddenCount,
    int RemovedCount
);
