/*
 * Answers whether a user may edit a test case variant, built on the shared controller base with a
 * project and a user. The shown check returns true for every item.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
  public class TestCaseVariantUserActionsController : BusinessLogicUserActionControllerBase
  {
    public TestCaseVariantUserActionsController(Project project, User user)
      : base(project, user)
    {
    }

    public bool CanEditTestCaseVariant(TestCaseVariant item)
    {
      return true;
    }
  }
}
