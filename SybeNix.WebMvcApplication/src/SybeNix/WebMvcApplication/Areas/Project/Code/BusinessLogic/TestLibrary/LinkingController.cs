/*
 * Maps a library item to its page path by type; a test case or a test unit gets its own route with
 * its ID.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Direct links to library items, relative to the web server.
/// </summary>
public static class LinkingController
{
    public static string GenerateLink(DBObjectBase obj)
    {
        // Any other object, and null, falls to the discard arm and yields an empty string.
        return obj switch
        {
            TestCase testCase => $"/project/test-library/case/{testCase.ID}",
            TestUnit unit => $"/project/test-library/unit/{unit.ID}",
            _ => string.Empty,
        };
    }
}
