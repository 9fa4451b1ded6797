/*
 * Records for editing promoted attribute fields. The input names a field by id and gives its new
 * value. Each change holds the field, its new and previous values and a changed flag. The plan
 * gathers the changes, or holds a failure code and message.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attributes;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed record TestLibraryPromotedAttributeInput(
    int FieldId,
    string Value
);

public sealed record TestLibraryPromotedAttributeChange(
    AttributeStyleField Field,
    string Value,
    string PreviousValue,
    bool IsChanged
);

public sealed record TestLibraryPromotedAttributePlan(
    TestLibraryAttributeCode Code,
    string Message,
    IReadOnlyList<TestLibraryPromotedAttributeChange> Changes)
{
    public bool IsSuccess =>
        Code == TestLibraryAttributeCode.Succeeded;

    /// <summary>
    /// Counts only entries with IsChanged set, so three changes where one has IsChanged false give
    /// 2.
    /// </summary>
    public int ChangedCount =>
        Changes.Count(change => change.IsChanged);

    public static TestLibraryPromotedAttributePlan Succeeded(
        IReadOnlyList<TestLibraryPromotedAttributeChange> changes) =>
        new(
            TestLibraryAttributeCode.Succeeded,
            string.Empty,
            changes
        );

    /// <summary>
    /// A failure plan has an empty Changes list, so its ChangedCount is 0.
    /// </summary>
    public static TestLibraryPromotedAttributePlan Failed(
        TestLibraryAttributeCode code,
        string message = "") =>
        new(
            code,
            message,
            []
        );
}
