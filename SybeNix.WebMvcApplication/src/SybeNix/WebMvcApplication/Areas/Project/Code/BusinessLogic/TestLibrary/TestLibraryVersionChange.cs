/*
 * Opens a version-change scope for a test library item by routing the item to the test case that
 * owns it.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

internal static class TestLibraryVersionChange
{
    /// <summary>
    /// A variant is routed through its parent TestCase. A variant without one, or any other item
    /// type, yields null and starts no scope.
    /// </summary>
    public static TestCaseVersionChangeScope? Begin(object item, User user)
        => item switch { TestCase testCase => TestCaseVersionService.BeginChange(testCase, user, null, null, null), TestCaseVariant { TestCase: { } testCase } => TestCaseVersionService.BeginChange(testCase, user, null, null, null), _ => null };
}
