namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Outcome of an editor action on promoted attributes.
/// </summary>
public sealed record TestLibraryPromotedAttributeResult(TestLibraryAttributeCode Code, string Message, int ChangedCount)
{
    public bool IsSuccess => Code == TestLibraryAttributeCode.Succeeded;
}
