/*
 * Pairs one attribute change with the code and message from checking it; IsSuccess is true only
 * for Succeeded.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

internal sealed record TestLibraryObjectAttributeValidation(
    TestLibraryAttributeCode Code,
    string Message,
    TestLibraryObjectAttributeChange Change)
{
    public bool IsSuccess =>
        Code == TestLibraryAttributeCode.Succeeded;
}
