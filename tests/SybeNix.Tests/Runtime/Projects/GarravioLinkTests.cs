/*
 * Tests the link parser against links that LinkingHelper builds. The element link of a stored test
 * case must parse back to the project's short unique ID and to an object ID and type that load to
 * the same test case. Resource links of the same scheme served by the web server must parse to
 * null.
 */
using SybeNix.Runtime.Code.App;
using SybeNix.Runtime.Code.BusinessLogic.Linking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using Xunit;

namespace SybeNix.Tests.Runtime.Projects;

public class GarravioLinkTests
{
    [Fact]
    public void A_test_cases_link_parses_back_to_the_test_case_of_its_project()
    {
        using var p = new TemporaryProject();
        var unit = p.Project.TestUnitManager.CreateNewTestUnit();
        unit.Title = "Checkout";
        unit.Store();
        var testCase = p.Project.TestCaseManager.CreateNewTestCase();
        testCase.TestUnit = unit;
        testCase.Title = "Pay with a voucher";
        testCase.Store();

        // A trailing slash is appended to the generated link before parsing, and "tree" is passed
        // as the second argument.
        var info = UrlSchemeParserRaw.Parse(LinkingHelper.GetGarravioLinkToElement(testCase) + "/", "tree");

        Assert.Equal(p.Project.GetUniqueIDShort(), info.ProjectUnique);
        // The parsed ID and type are resolved through the project, so the check compares unique
        // IDs of loaded objects rather than only the parsed numbers.
        Assert.Equal(testCase.UniqueID, p.Project.LoadDynamicDBObject(info.ObjectID, info.ObjectType).UniqueID);
    }

    [Fact]
    public void The_web_servers_resource_links_of_the_same_scheme_are_no_element_links()
    {
        Assert.Null(UrlSchemeParserRaw.Parse("garravio://exports/release-overview/6f1c0e0a-0000-0000-0000-000000000000/de", "tree"));
        Assert.Null(UrlSchemeParserRaw.Parse("garravio://capabilities/catalog", "tree"));
    }
}
