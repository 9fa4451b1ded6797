/*
 * Filters a test unit's direct child test units and direct child test cases down to those the
 * given user may view. It builds a tree controller for the unit's project and that user, applies
 * its visibility check to each child, and wraps the remaining items in new collections.
 */
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits
{
    public static class TestUnitAccessControlExtensions
    {
        public static TestUnitCollection GetChildTestUnitsAC(this TestUnit item, User user)
        {
            TestUnitTreeController treeController = new TestUnitTreeController(item.Project, user);
            // The TestUnitCollection constructor used here sorts the filtered units before
            // returning them.
            return new TestUnitCollection(item.ChildTestUnits.Where(treeController.CanViewTestUnit));
        }

        public static TestCaseCollection GetChildTestCasesAC(this TestUnit item, User user)
        {
            TestCaseTreeController treeController = new TestCaseTreeController(item.Project, user);
            return new TestCaseCollection(item.ChildTestCases.Where(treeController.CanViewTestCase), true);
        }
    }
}
