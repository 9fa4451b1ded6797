/*
 * Checks that the test-case search returns only the case whose title matches. A temporary project
 * gets one test unit with two stored test cases, and the search runs for a word found in just one
 * title. The resulting DataTable must hold exactly one row, and that row's TestCase column must be
 * that case.
 */
using System.Data;
using SybeNix.Runtime.Code.BusinessLogic.Search.ForTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using Xunit;

namespace SybeNix.Tests.Runtime.Projects;

public class SearchForTestCasesTests
{
    [Fact]
    public void A_search_finds_the_test_case_whose_title_holds_the_text()
    {
        // The using declaration closes every project the helper opened and deletes its temporary
        // folder when the test ends.
        using var p = new TemporaryProject();
        var unit = p.Project.TestUnitManager.CreateNewTestUnit();
        unit.Title = "Checkout";
        unit.Store();
        // Both cases share the one unit, so only their titles tell them apart in the search.
        TestCase Case(string title)
        {
            var testCase = p.Project.TestCaseManager.CreateNewTestCase();
            testCase.TestUnit = unit;
            testCase.Title = title;
            testCase.Store();
            return testCase;
        }
        var voucher = Case("Pay with a voucher");
        Case("Pay by card");

        // The helper's Cancelable always answers DoNotCancel, so the search runs to its end.
        var table = new SearchForTestCasesController().PerformSearch(p.Cancelable, new SearchForTestCasesInfo { SearchFor = "voucher" }, p.Project, p.User, 0);

        // Assert.Single fails on zero or two rows, so the card case must not match the search
        // text.
        var row = Assert.Single(table.Rows.Cast<DataRow>());
        Assert.Equal(voucher.ID, ((TestCase)row["TestCase"]).ID);
    }
}
