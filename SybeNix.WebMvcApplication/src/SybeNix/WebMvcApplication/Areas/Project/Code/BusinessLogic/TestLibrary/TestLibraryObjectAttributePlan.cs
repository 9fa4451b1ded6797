/*
 * Holds the outcome of planning attribute changes on a test library object. A success plan carries
 * the changes to apply and the attributes to delete. A failure plan carries a code and a message,
 * with both lists empty.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed record TestLibraryObjectAttributePlan(
    TestLibraryAttributeCode Code,
    string Message,
    IReadOnlyList<TestLibraryObjectAttributeChange> Changes,
    IReadOnlyList<Attribute> Deletions)
{
    /// <summary>
    /// Only Code decides success, so a Succeeded plan with no changes and no deletions still counts
    /// as a success.
    /// </summary>
    public bool IsSuccess =>
        Code == TestLibraryAttributeCode.Succeeded;

    public static TestLibraryObjectAttributePlan Succeeded(
        IReadOnlyList<TestLibraryObjectAttributeChange> changes,
        IReadOnlyList<Attribute> deletions) =>
        new(
            TestLibraryAttributeCode.Succeeded,
            string.Empty,
            changes,
            deletions
        );

    /// <summary>
    /// Failure plans always hold empty, non-null lists, and the message defaults to an empty
    /// string.
    /// </summary>
    public static TestLibraryObjectAttributePlan Failed(
        TestLibraryAttributeCode code,
        string message = "") =>
        new(
            code,
            message,
            [],
            []
        );
}
